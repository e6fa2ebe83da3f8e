/*
 * Exposes the HTTP endpoints. Status checks the TicketExpress link and lists the configured
 * printer types. Fulfill sends one sale through TicketExpress and returns its ticket and
 * transaction ids. Print sends text to the printer mapped to a printer type. All three use the
 * singleton iSalesAppContext, return an ApiResponse as JSON, and turn exceptions into Success
 * false with the message, which can also appear as a tray balloon.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Authorization;
using System.Web;

namespace iSalesTicketExpress {
    [ApiController]
    public class iSales : Controller {
        /// <summary>
        /// This is the instance registered as a singleton in Program, so every request reaches the
        /// same TicketExpress object and printer list as the tray menu.
        /// </summary>
        iSalesAppContext currentContext;
        public iSales(iSalesAppContext aContext) {
            currentContext = aContext;
        }
        /// <summary>
        /// Response body for every endpoint; any field an endpoint does not set is serialized as
        /// null.
        /// </summary>
        public class ApiResponse {
            public bool Success {
                get;
                set;
            }
            public string Message {
                get;
                set;
            }

            public string TicketId {
                get;
                set;
            }

            public string TransactionId {
                get;
                set;
            }

            public string InterfacesAvailable {
                get;
                set;
            }

            public string PrintersAvailable {
                get;
                set;
            }

        }

        [HttpGet]
        [Route("Status")]
        [AllowAnonymous]
        public JsonResult Status() {
            ApiResponse aResponse = new ApiResponse();
            try {
                TicketExpress aTEObject = currentContext.TicketExpressObject;
                // Available runs setup, the new-day check and the ticket count in that order; even
                // on success its ErrorMessage carries text such as "10 Tickets Available".
                aResponse.Success = aTEObject.Available();
                aResponse.Message = aTEObject.ErrorMessage;
                if(aResponse.Success){
                    aResponse.InterfacesAvailable = "TICKETEXPRESS";
                }
            }
            catch (Exception ex) {
                aResponse.InterfacesAvailable = "";
                aResponse.Success = false;
                // This catch is also reached when TicketExpressObject is null because its creation
                // failed. Message may still be null; concatenating null counts as empty, so it
                // becomes just the exception text.
                aResponse.Message += ex.Message;
            }
            try {
                // Runs in its own try, so printer types are reported even when TicketExpress is
                // unavailable.
                aResponse.PrintersAvailable = currentContext.GetAvailablePrintersString();
            }
            catch { 
                aResponse.PrintersAvailable = "";
            }
            if (!aResponse.Success) {
                currentContext.NotifyBalloonText(aResponse.Message, 5000);
            }
            else {
                currentContext.NotifyBalloonText(aResponse.Message, 5000);
            }
            return Json(aResponse);
        }

        [HttpPost]
        [Route("Fulfill")]
        [AllowAnonymous]
        public JsonResult Fulfill(FulfillSearchResponseItem fsri) {
            ApiResponse aResponse = new ApiResponse();
            try {
                TicketExpress aTEObject = currentContext.TicketExpressObject;
                // SendSale first clears and then fills TicketId, TransactionId and ErrorMessage on
                // the shared object, so these reads must come after it.
                aResponse.Success = aTEObject.SendSale(fsri);
                aResponse.Message = aTEObject.ErrorMessage;
                try {
                    aResponse.TicketId = aTEObject.TicketId??"";
                }
                catch { }
                try {
                    aResponse.TransactionId = aTEObject.TransactionId??"";
                }
                catch { }
            }
            catch (Exception ex) {
                aResponse.Success = false;
                aResponse.Message += ex.Message;
            }

            if (!aResponse.Success) {
                currentContext.NotifyBalloonText(aResponse.Message, 5000);
            }
            return Json(aResponse);
        }



        [HttpPost]
        [Route("Print")]
        [AllowAnonymous]
        public JsonResult Print(FulfillSearchResponseItem fsri) {
            ApiResponse aResponse = new ApiResponse();
            try {
                try {
                    // An unmatched printer type yields a setting with a null printer name, which
                    // PrinterHelper resolves to the system default printer. A print failure
                    // arrives as the wrapping "Exception Occured While Printing" exception and is
                    // caught just below.
                    PrinterHelper.SendStringToPrinter(
                                                    currentContext.GetPrinterSettingForPrinterType(fsri.FormatPrinterType).Printer,
                                                    fsri.FormatPrinterType,
                                                    fsri.FormatMediaType,
                                                    fsri.PrintData);
                    aResponse.Success = true;
                }
                catch (Exception ex) {
                    aResponse.Success = false;
                    aResponse.Message = ex.Message;
                }
            }
            catch (Exception ex) {
                aResponse.Success = false;
                aResponse.Message += ex.Message;
            }
            if (!aResponse.Success) {
                currentContext.NotifyBalloonText(aResponse.Message, 5000);
            }
            return Json(aResponse);
        }
    }
}
