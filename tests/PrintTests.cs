/*
 * Prints through the web service's /Print endpoint and proves the output by reading the text back
 * out of the PDFs that the print queue writes. It also checks that /Status names the configured
 * printer types. Each test starts its own service with TicketAndReceipt as its settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace iSalesTicketExpress.Tests {
    // Needs the default printer to be the cups-pdf queue (stubs/pdf-printer), which writes to ~/PDF.
    public class PrintTests {
        static readonly Dictionary<string, string> TicketAndReceipt = new Dictionary<string, string> {
            { "PrinterSettings:0:PrinterType", "TICKET" }, { "PrinterSettings:0:Printer", "Default" },
            { "PrinterSettings:1:PrinterType", "RECEIPT" }, { "PrinterSettings:1:Printer", "PDF" }
        };

        static bool Printed(string text) {
            string pdfFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            // Checks the PDF folder up to 60 times and sleeps a second after each miss, so a print
            // job has about a minute to appear; every PDF in the folder is searched, not just new
            // ones.
            for (int second = 0; second < 60; second++, Thread.Sleep(1000)) {
                if (Directory.Exists(pdfFolder) && Directory.GetFiles(pdfFolder, "*.pdf").Any(pdf => PdfText(pdf).Contains(text))) {
                    return true;
                }
            }
            return false;
        }

        static string PdfText(string pdf) {
            // The "-" output argument makes pdftotext write the text to standard output, which is
            // read here to the end.
            using (Process pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true })) {
                return pdftotext.StandardOutput.ReadToEnd();
            }
        }

        [Theory]
        [InlineData("TICKET")]
        [InlineData("LABEL")] // a printer type that the settings do not name prints on the default printer
        public void PrintPutsTheTextOnThePrinter(string printerType) {
            // Ticks makes the text differ on each run, so a PDF left by an earlier run cannot
            // satisfy Printed.
            string text = "iSales print " + DateTime.Now.Ticks; // digits: "ff" and "fi" become ligatures in the PDF
            using (WebService service = new WebService(TicketAndReceipt)) {
                var print = service.Post("/Print", new { FormatPrinterType = printerType, PrintData = text });
                Assert.True((bool)print["success"], (string)print["message"]);
                Assert.True(Printed(text));
            }
        }

        [Fact]
        public void StatusListsThePrinterTypesOfTheSettings() {
            using (WebService service = new WebService(TicketAndReceipt)) {
                // The expected value lists the two types in the order of the settings' indexes,
                // joined by a comma.
                Assert.Equal("TICKET,RECEIPT", (string)service.Get("/Status")["printersAvailable"]);
            }
        }
    }
}
