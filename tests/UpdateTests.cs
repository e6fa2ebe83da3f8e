/*
 * Serves an update file from a local HttpListener and counts the requests for it. This checks that
 * iSalesAppContext fetches the file named by the AutoUpdatorURL setting once when it is built and
 * again on each UpdateSoftware call. The file's version is older than the program's, so no
 * question is shown.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;

namespace iSalesTicketExpress.Tests {
    public class UpdateTests {
        [Fact]
        public void CheckForUpdateFetchesTheUpdateFileNamedBySetting() {
            string updateUrl = WebService.FreeLoopbackUrl() + "/update/";
            int fetched = 0;
            using (HttpListener updateServer = new HttpListener()) {
                updateServer.Prefixes.Add(updateUrl);
                updateServer.Start();
                new Thread(() => {
                    try {
                        while (updateServer.IsListening) {
                            HttpListenerContext request = updateServer.GetContext();
                            // Interlocked is used because the count is raised on the listener
                            // thread and read on the test thread.
                            Interlocked.Increment(ref fetched);
                            // not newer than the running program, so no dialog opens
                            byte[] file = Encoding.UTF8.GetBytes("<item><version>0.0.0.1</version><url>setup.exe</url></item>");
                            request.Response.OutputStream.Write(file, 0, file.Length);
                            request.Response.Close();
                        }
                    }
                    catch (Exception) {
                        // the listener was closed at the end of the test
                    }
                }) { IsBackground = true }.Start();

                WebService.UseSettings(new Dictionary<string, string> { { "AutoUpdatorURL", updateUrl + "isalesticketexpress.xml" } });
                using (iSalesAppContext appContext = new iSalesAppContext()) {
                    // The count is read as soon as each call returns, so each update check must
                    // have fetched the file by then.
                    Assert.Equal(1, fetched);
                    appContext.UpdateSoftware();
                    Assert.Equal(2, fetched);
                }
            }
        }
    }
}
