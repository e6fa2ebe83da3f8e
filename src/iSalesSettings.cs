/*
 * Runs the tray side of the app. iSalesAppContext is the Windows Forms application context that
 * owns the tray icon and menu, the single TicketExpress object and the printer-type mappings from
 * configuration, and the web controllers reach all of these through the same instance.
 * Construction checks for updates, loads printer settings, creates TicketExpress, and then builds
 * the menu and icon. ISalesPrinterSetting maps a printer type name to a Windows printer name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using System.Windows.Forms;
using System.Drawing;

using AutoUpdaterDotNET;
using System.Reflection;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace iSalesTicketExpress
{
    public class ISalesPrinterSetting
    {
        public String PrinterType {
            get;
            set;
        }
        public string Printer {
            get;
            set;
        }

    }
    public class iSalesAppContext : ApplicationContext
    {

        public TicketExpress TicketExpressObject {
            get;
            set;
        }

        public List<ISalesPrinterSetting> ISalesPrinterSettings {
            get;
            set;
        }
        public Guid ContextInstanceGUID {
            get;
            set;
        }

        /// <summary>
        /// Created last in the constructor, so a balloon requested before then hits a null icon and
        /// is dropped by NotifyBalloonText's catch.
        /// </summary>
        private readonly NotifyIcon _notifyIcon;
        /// <summary>
        /// Holds the first instance created; later instances leave it unchanged.
        /// </summary>
        private static iSalesAppContext _currContext;

        public iSalesAppContext CurrentContext {
            get {
                return _currContext;
            }
        }
        public void NotifyBalloonText(string bText, int mseconds) {
            try {
                _notifyIcon.BalloonTipText = bText;
                _notifyIcon.ShowBalloonTip(mseconds);
            }
            catch { }
        }
        public string LocalURL {
            get;
            set;
        }
        /// <summary>
        /// This field initializer runs before the constructor body and reads Program.Configuration,
        /// so the configuration must already be built. The AutoUpdatorURL setting overrides the
        /// built-in address.
        /// </summary>
        public string AutoUpdatorURL = Program.Configuration["AutoUpdatorURL"] ?? "https://updates.example/updates/isalesticketexpress.xml";

        private IContainer menuStripContainer = new Container();

        public iSalesAppContext()
        {

            ContextInstanceGUID = Guid.NewGuid();
            if (_currContext == null) {
                _currContext = this;
            }
            UpdateSoftware();

            LoadPrinterSettings();

            ContextMenuStrip menuStrip = new ContextMenuStrip(menuStripContainer);
            ToolStripItem tsiChk;

            try {
                // On failure, TicketExpressObject stays null and the error is only logged. Status
                // and Check Availability then take their exception paths and report the failure.
                TicketExpressObject = new TicketExpress();
            }
            catch(Exception ex){
                AppEventLog.LogError("InitializeTicketExrpess Exception:" + ex.Message);
            }



            // Runs the full Available sequence and shows its message; on success that message is
            // appended to "Available".
            tsiChk = new ToolStripMenuItem("Check Availability", null, (sender, e) => {
                try {
                    try {
                         if (!TicketExpressObject.Available()) {
                            NotifyBalloonText(TicketExpressObject.ErrorMessage??"", 5000);
                        }
                        else {
                            NotifyBalloonText("Available" + TicketExpressObject.ErrorMessage, 5000);
                        }
                    }
                    catch (Exception ex) {
                        NotifyBalloonText("Error: " + ex.Message, 5000);
                    }
                }
                catch { }
   
            });
            menuStrip.Items.Insert(0, tsiChk);

            tsiChk = new ToolStripMenuItem("Check for Update", null, (sender, e) => {
                try {
                    UpdateSoftware();
                }
                catch { }
            });
            menuStrip.Items.Insert(1, tsiChk);

            tsiChk = new ToolStripMenuItem("Available Printers", null, (sender, e) => {
                try { 
                    NotifyBalloonText("Available Printer Types: " + GetAvailablePrintersString(),5000);
                }
                catch { }
            });
            menuStrip.Items.Insert(2, tsiChk);

            // Hides the icon first so it does not linger in the tray, then ends the whole process,
            // Kestrel included, without returning to Main.
            tsiChk = new ToolStripMenuItem("Exit", null, (sender, e) => {
                try {
                    _notifyIcon.Visible = false;
                    Environment.Exit(0);
                }
                catch { }
            });
            menuStrip.Items.Insert(3, tsiChk);


            Icon iSalesIcon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("iSalesTicketExpress.iSales.ico"));
            _notifyIcon = new NotifyIcon {
                Icon = iSalesIcon,
                ContextMenuStrip = menuStrip,
                Visible = true,
                Text = "iSales TicketExpress"

            };

        }
 
        /// <summary>
        /// Single throws on zero matches and on several matches, so both cases give an empty
        /// setting with a null Printer. For example, asking for "LABEL" when only "TICKET" is
        /// configured returns that empty setting, which prints to the default printer.
        /// </summary>
        public ISalesPrinterSetting GetPrinterSettingForPrinterType(string printerType) {
            ISalesPrinterSetting returnValue = new ISalesPrinterSetting();
            try {
                returnValue = ISalesPrinterSettings.Where(m =>m.PrinterType == printerType ).Single();
            }
            catch {
                
            }
            return returnValue;        
        }
        /// <summary>
        /// Joins the configured printer types with commas in list order, for example
        /// "TICKET,RECEIPT"; any exception gives "".
        /// </summary>
        public string GetAvailablePrintersString() {
            string returnValue = "";
            try {
                returnValue = "";
                foreach (var setting in ISalesPrinterSettings) {
                    if (returnValue != "") { returnValue += ","; }
                    returnValue += setting.PrinterType;
                }
            }
            catch {
                returnValue = "";
            }
            return returnValue;
        }
        public void LoadPrinterSettings() {
            // Binds the PrinterSettings section as a list of PrinterType/Printer entries. When the
            // section is missing, the list holds one TICKET entry on the "Default" printer.
            ISalesPrinterSettings = Program.Configuration.GetSection("PrinterSettings").Get<List<ISalesPrinterSetting>>();
            if (ISalesPrinterSettings == null)
            {

                ISalesPrinterSetting aSetting = new ISalesPrinterSetting {
                            PrinterType="TICKET",
                            Printer = "Default"
                        };
                if (ISalesPrinterSettings == null ) {
                    ISalesPrinterSettings = new List<ISalesPrinterSetting>();
                }
                ISalesPrinterSettings.Add(aSetting);
            }
        }
        public string GetPrinterTypes() {
            return "";
        }
        public void UpdateSoftware() {
            try {
                // Hides the skip and remind-later buttons and stops error reports. Synchronous
                // makes Start block the caller, including the constructor, until the check
                // completes; any exception is ignored.
                AutoUpdater.ReportErrors = false;
                AutoUpdater.Synchronous = true;
                AutoUpdater.ShowSkipButton = false;
                AutoUpdater.ShowRemindLaterButton = false;
                AutoUpdater.Start(AutoUpdatorURL);
            }
            catch {

            }
        }

        void OnApplicationExit(object sender, EventArgs e) {
            try {
                _notifyIcon.Visible = false;
                Environment.Exit(0);
            }
            catch { }
        }


    }

}
