using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace iSalesTicketExpress.Tests {
    // The web service joined as Program.Main joins it (the iSalesAppContext singleton, Kestrel, Startup), on a
    // free loopback port, with the given settings in place of appsettings.json.
    sealed class WebService : IDisposable {
        public readonly string Url;
        readonly iSalesAppContext appContext;
        readonly IWebHost host;
        readonly HttpClient client = new HttpClient();

        public WebService(Dictionary<string, string> settings) {
            UseSettings(settings);
            // no message loop runs here (Program.Main's Application.Run does), so awaits must not go to one
            WindowsFormsSynchronizationContext.AutoInstall = false;
            appContext = new iSalesAppContext();
            Url = FreeLoopbackUrl();
            // The test's own appContext is the singleton Startup gets, so Dispose can dispose it
            // after the host.
            host = new WebHostBuilder().ConfigureServices(services => services.AddSingleton(appContext))
                .UseKestrel().UseStartup<Startup>().UseUrls(Url).Build();
            host.Start();
        }

        public static string FreeLoopbackUrl() {
            // Port 0 lets the system pick a free port. It is released again so that Kestrel can
            // bind it.
            TcpListener freePort = new TcpListener(IPAddress.Loopback, 0);
            freePort.Start();
            int port = ((IPEndPoint)freePort.LocalEndpoint).Port;
            freePort.Stop();
            return "http://127.0.0.1:" + port;
        }

        public static void UseSettings(Dictionary<string, string> settings) {
            // This replaces the process-wide Program.Configuration, which is why the assembly
            // disables parallel test runs.
            Program.Configuration = new ConfigurationBuilder().AddInMemoryCollection(settings).Build();
        }

        // Settings for the TexLogo stand-in on a new temp TEX folder, with texparm.txt holding parms (none: no file).
        public static Dictionary<string, string> TexSettings(string parms) {
            // A new GUID folder per call keeps the tests' TEX state apart.
            string texDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(texDirectory);
            if (parms != null) {
                File.WriteAllText(Path.Combine(texDirectory, "texparm.txt"), parms);
            }
            // TexLogoType is an assembly-qualified type name: type texlogo6.TexLogo in assembly
            // TexLogo.
            return new Dictionary<string, string> { { "TexLogoType", "texlogo6.TexLogo, TexLogo" }, { "TexDirectory", texDirectory } };
        }

        public JObject Get(string path) {
            return JObject.Parse(client.GetStringAsync(Url + path).Result);
        }

        public JObject Post(string path, object body) {
            StringContent content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            HttpResponseMessage response = client.PostAsync(Url + path, content).Result;
            // The body is parsed as JSON without checking the status code, so failures come back
            // with their message.
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        public void Dispose() {
            // The host stops first, so no request reaches the app context after it is disposed.
            host.Dispose();
            appContext.Dispose();
        }
    }
}
