using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using Xunit;

namespace iSalesTicketExpress.Tests {
    public class TicketExpressTests {
        /// <summary>
        /// Tickets run from 1001 to 1500 with a threshold of 25; the tests expect the count left to
        /// be last minus next, so 1500 − 1001 = 499.
        /// </summary>
        const string Parms = "oWinParm.next_ticke=1001\noWinParm.last_ticke=1500\noMasParm.low_tick=25\noWinParm.day_file=\noselltex.nuniquenumber=5000\n";
        static readonly object Sale = new { XProductID = "ADULT", XPaymentId = "CASH", UnitPrice = 25, PaymentAmount = 25, OrderId = "A1" };

        static TicketExpress TexOn(string parms) {
            WebService.UseSettings(WebService.TexSettings(parms));
            return new TicketExpress();
        }

        [Fact]
        public void StatusReportsTheTicketsAvailable() {
            using (WebService service = new WebService(WebService.TexSettings(Parms))) {
                var status = service.Get("/Status");
                Assert.True((bool)status["success"]);
                Assert.Equal("499 Tickets Available", (string)status["message"]);
                Assert.Equal("TICKETEXPRESS", (string)status["interfacesAvailable"]);
            }
        }

        [Fact]
        public void FulfillSellsTheNextTicket() {
            var settings = WebService.TexSettings(Parms);
            using (WebService service = new WebService(settings)) {
                var sale = service.Post("/Fulfill", Sale);
                Assert.True((bool)sale["success"], (string)sale["message"]);
                Assert.Equal(DateTime.Today.ToString("MMddyyyy", CultureInfo.InvariantCulture) + "1001", (string)sale["ticketId"]);
                Assert.Equal("5001", (string)sale["transactionId"]);
                Assert.Contains("oWinParm.next_ticke=1002", File.ReadAllLines(Path.Combine(settings["TexDirectory"], "texparm.txt")));
            }
        }

        [Fact]
        public void FulfillAnswersCrossOriginOnlyToTheOriginsSet() {
            var settings = WebService.TexSettings(Parms);
            settings["AllowedOrigins:0"] = "https://pos.example";
            using (WebService service = new WebService(settings))
            using (HttpClient client = new HttpClient()) {
                // The allowed origin must be echoed in Access-Control-Allow-Origin, and the other
                // origin must get no such header at all.
                foreach (string origin in new[] { "https://pos.example", "https://other.example" }) {
                    HttpRequestMessage preflight = new HttpRequestMessage(HttpMethod.Options, service.Url + "/Fulfill");
                    preflight.Headers.Add("Origin", origin);
                    preflight.Headers.Add("Access-Control-Request-Method", "POST");
                    preflight.Headers.Add("Access-Control-Request-Headers", "content-type");
                    HttpResponseMessage response = client.SendAsync(preflight).Result;
                    IEnumerable<string> allowed;
                    Assert.Equal(origin == "https://pos.example" ? origin : null,
                        response.Headers.TryGetValues("Access-Control-Allow-Origin", out allowed) ? allowed.Single() : null);
                }
            }
        }

        [Fact]
        public void AvailableNeedsANewDayAndTellsOfLowTickets() {
            // A non-empty day_file is expected to mean that the new day has not been started.
            TicketExpress tex = TexOn(Parms.Replace("day_file=", "day_file=X"));
            Assert.False(tex.Available());
            Assert.Equal("Start A New Day Has NOT Been Done!", tex.ErrorMessage);

            // 1500 − 1490 leaves 10, below the threshold of 25, so tickets can still be sold but
            // the warning is set.
            tex = TexOn(Parms.Replace("next_ticke=1001", "next_ticke=1490"));
            Assert.True(tex.Available());
            Assert.Equal("Low Ticket Threshold 25 Remaining: 10", tex.ErrorMessage);

            // 1500 − 1500 leaves 0, so the service is unavailable and gives the same warning with
            // zero.
            tex = TexOn(Parms.Replace("next_ticke=1001", "next_ticke=1500"));
            Assert.False(tex.Available());
            Assert.Equal("Low Ticket Threshold 25 Remaining: 0", tex.ErrorMessage);
        }

        [Fact]
        public void StatusFailsWithoutTexParameterFile() {
            using (WebService service = new WebService(WebService.TexSettings(null))) {
                var status = service.Get("/Status");
                Assert.False((bool)status["success"]);
                Assert.Contains("texparm.txt", (string)status["message"]);
            }
        }

        [Fact]
        public void SaleWithoutProductIsRefusedWithTheReason() {
            TicketExpress tex = TexOn(Parms);
            Assert.False(tex.SendSale(new FulfillSearchResponseItem { XPaymentId = "CASH" }));
            Assert.Equal("The sale needs a product id and a payment id", tex.ErrorMessage);
        }

        [Fact]
        public void FutureArrivalDateIsTheDateOfUse() {
            TicketExpress tex = TexOn(Parms);
            // With PrintForUseToday false, the ticket id starts with the arrival date three days
            // on, not with today's date.
            DateTime arrival = DateTime.Today.AddDays(3);
            Assert.True(tex.SendSale(new FulfillSearchResponseItem { XProductID = "ADULT", XPaymentId = "CASH", ArrivalDate = arrival, PrintForUseToday = false }));
            Assert.Equal(arrival.ToString("MMddyyyy", CultureInfo.InvariantCulture) + "1001", tex.TicketId);
        }
    }
}
