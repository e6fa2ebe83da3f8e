/*
 * Writes a message to the Windows Application event log as an information or error entry, prefixed
 * with the product name and version. Each call opens and disposes its own EventLog, swallows any
 * failure, and returns whether the write succeeded.
 */
using System.Diagnostics;
using System.Windows.Forms;

namespace iSalesTicketExpress
{
    public static class AppEventLog {
        public static bool LogInformation(string infoText) {
            bool retValue = false;
            try {
                string prefixText = "iSalesTicketExpress v" + Application.ProductVersion + " ";
                using (EventLog eLog = new EventLog("Application")) {
                    // Any exception from setting the source or from WriteEntry lands in the empty
                    // catch, so the caller gets false instead of an exception.
                    eLog.Source = "Application";
                    eLog.WriteEntry(prefixText + infoText,
                                        EventLogEntryType.Information, 101, 1);
                }
                retValue = true;
            }
            catch {
                //do nothing as this is just a backup logging attempt.
            }
            return retValue;
        }
        public static bool LogError(string errorText) {
            bool retValue = false;
            try {
                string prefixText = "iSalesTicketExpress v" + Application.ProductVersion + " ";
                // Same steps as LogInformation, but the entry type is Error.
                using (EventLog eLog = new EventLog("Application")) {
                    eLog.Source = "Application";
                    eLog.WriteEntry(prefixText + errorText,
                                        EventLogEntryType.Error, 101, 1);
                }
                retValue = true;
            }
            catch {
                //do nothing as this is just a backup logging attempt.
            }
            return retValue;
        }
    }
}
