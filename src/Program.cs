/*
 * Starts the app. It loads appsettings.json into a static configuration that the other classes
 * read, builds the tray application context, and hosts the web API and SignalR hub on Kestrel with
 * that same context registered as a singleton. Kestrel runs on a thread-pool task while the
 * Windows Forms message loop holds the main thread. PrinterHelper prints plain text for the Print
 * endpoint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.AspNetCore.Hosting;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;

using AutoUpdaterDotNET;


namespace iSalesTicketExpress
{
    public class PrinterHelper
    {
        /// <summary>
        /// Starts from a new PrinterSettings, which targets the system default printer, and
        /// switches only when an installed printer's name matches exactly. "Default", "", null or
        /// an unknown name all keep the default; for example, "Label1" with no such printer
        /// installed prints to the default printer.
        /// </summary>
        public static System.Drawing.Printing.PrinterSettings GetPrinterSettings(string printerName)
        {
            System.Drawing.Printing.PrinterSettings returnValue = new System.Drawing.Printing.PrinterSettings();
            try
            {
                if (printerName != "Default" && printerName != "")
                {
                    foreach (string printer in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                    {
                        if (printer == printerName)
                        {
                            returnValue.PrinterName = printer;
                        }
                    }
                }
                return returnValue;
            }
            catch
            {
                return returnValue;
            }
        }
        public static bool SendStringToPrinter(string printerName, string formatPrintType, string formatPrintMedia, string printData)
        {
            bool printSuccess = false;

            System.Drawing.Printing.PrinterSettings printerSettings = GetPrinterSettings(printerName);

            System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();

            pd.PrinterSettings = printerSettings;
            pd.PrintPage += (sender1, args) =>
            {
                // Draws the whole string in 12 pt Times New Roman, wrapped inside a rectangle the
                // size of the printable area at the page origin. HasMorePages is never set, so
                // only one page prints and text that does not fit is cut off.
                args.Graphics.DrawString(printData, new System.Drawing.Font("Times New Roman", 12), new SolidBrush(Color.Black), new RectangleF(0, 0, pd.DefaultPageSettings.PrintableArea.Width, pd.DefaultPageSettings.PrintableArea.Height));
            };
            try
            {
                pd.Print();
                printSuccess = true;
            }
            catch (Exception ex)
            {
                // Callers see this fixed message, with the printing error as the inner exception;
                // the Print endpoint returns the outer message.
                throw new Exception("Exception Occured While Printing", ex);
            }

            return printSuccess;
        }
    }
    static class Program {

        public static IConfiguration Configuration;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args) {
            var configBuilder = new ConfigurationBuilder()
            .AddJsonFile("appsettings.json", optional: true, reloadOnChange: true);
            // Must be built before iSalesAppContext is created, because that class's field
            // initializer and constructor read Program.Configuration.
            Configuration = configBuilder.Build();

            string serverURL = "http://localhost:52127";
            try {
                if (args.Length > 0) {
                    serverURL = args[0];
                }
            }
            catch { }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            iSalesAppContext appContext = new iSalesAppContext();


            IWebHostBuilder builder = new WebHostBuilder().ConfigureServices(servicesCollection => {
                // Registers the context instance that already exists, so controllers receive the
                // same object that drives the tray icon.
                servicesCollection.AddSingleton<iSalesAppContext>(appContext);
            });
            
            // The first command-line argument, if given, replaces the default listen URL used
            // here.
            var host = builder.UseKestrel()
                .UseStartup<Startup>()
                .UseUrls(serverURL) //web service URL
                .Build();

            // start Web Service host
            System.Threading.Tasks.Task.Run(() => host.RunAsync()); // off the tray's synchronization context, which Exit blocks


            // start System tray app host
            Application.Run(appContext);

            //stop the WebService
            host.StopAsync(); // stops the Kestrel service
            // Reached only when the message loop returns; the Exit menu item calls
            // Environment.Exit, which ends the process before these lines run.
            host.Dispose();

        }
    }

}
