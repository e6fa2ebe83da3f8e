// Stand-in for the AutoUpdater.NET package (Autoupdater.NET.Official), which the package registry here does
// not serve. It has only the members that iSales TicketExpress calls: it reads the update file
// (<item><version>…</version><url>…</url></item>), and when its version is newer than the running program's
// asks whether to update now; yes downloads the file at <url> to the temp folder, starts it and exits.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace AutoUpdaterDotNET {
    public static class AutoUpdater {
        public static bool ReportErrors { get; set; }
        public static bool Synchronous { get; set; }
        /// <summary>
        /// ShowSkipButton and ShowRemindLaterButton are never read in this stub, unlike
        /// AutoUpdater.NET, which shows or hides those buttons of its update dialog by them.
        /// </summary>
        public static bool ShowSkipButton { get; set; }
        public static bool ShowRemindLaterButton { get; set; }

        public static void Start(string url) {
            Assembly program = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
            if (Synchronous) {
                Check(url, program);
            }
            else {
                new Thread(() => Check(url, program)) { IsBackground = true }.Start();
            }
        }

        static void Check(string url, Assembly program) {
            try {
                XmlDocument update = new XmlDocument();
                using (WebClient client = new WebClient()) {
                    update.LoadXml(client.DownloadString(url));
                    Version version = new Version(update.SelectSingleNode("item/version").InnerText.Trim());
                    if (version <= program.GetName().Version) {
                        return;
                    }
                    string question = "Version " + version + " of " + program.GetName().Name + " is available. Update now?";
                    if (MessageBox.Show(question, "Update available", MessageBoxButtons.YesNo) == DialogResult.Yes) {
                        Uri download = new Uri(new Uri(url), update.SelectSingleNode("item/url").InnerText.Trim());
                        string file = Path.Combine(Path.GetTempPath(), Path.GetFileName(download.LocalPath));
                        client.DownloadFile(download, file);
                        Process.Start(file);
                        Environment.Exit(0);
                    }
                }
            }
            catch (Exception ex) {
                if (ReportErrors) {
                    MessageBox.Show(ex.Message, "Update check failed");
                }
            }
        }
    }
}
