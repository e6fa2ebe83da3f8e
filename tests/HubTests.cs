/*
 * Starts the web service and opens two SignalR connections to its /iSalesHub endpoint. It then
 * checks that a message sent through one of them reaches both, the sender included, as a
 * ReceiveMessage call with the user and the text joined by ": ".
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace iSalesTicketExpress.Tests {
    public class HubTests {
        [Fact]
        public async Task SendMessageReachesEveryConnection() {
            using (WebService service = new WebService(new Dictionary<string, string>())) {
                var received = new List<Task<string>>();
                var connections = new List<HubConnection>();
                for (int i = 0; i < 2; i++) {
                    HubConnection connection = new HubConnectionBuilder().WithUrl(service.Url + "/iSalesHub").Build();
                    var message = new TaskCompletionSource<string>();
                    // TrySetResult keeps only the first ReceiveMessage, so a second delivery to
                    // the same connection cannot throw inside the handler.
                    connection.On<string, string>("ReceiveMessage", (user, text) => message.TrySetResult(user + ": " + text));
                    await connection.StartAsync();
                    connections.Add(connection);
                    received.Add(message.Task);
                }
                await connections[0].InvokeAsync("SendMessage", "till 2", "sale done");
                foreach (Task<string> message in received) {
                    // WhenAny with a 10-second delay gives back the message task only if it
                    // finished first, so a lost message fails the assert instead of hanging the
                    // test.
                    Assert.Same(message, await Task.WhenAny(message, Task.Delay(TimeSpan.FromSeconds(10))));
                    Assert.Equal("till 2: sale done", message.Result);
                }
                foreach (HubConnection connection in connections) {
                    await connection.DisposeAsync();
                }
            }
        }
    }
}
