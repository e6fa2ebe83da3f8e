/*
 * SignalR hub whose SendMessage relays a user and message as ReceiveMessage to every connected
 * client, the sender included.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using System;
using System.Dynamic;
namespace iSalesTicketExpress {
    public class ISalesHub : Hub {
        [HubMethodName("SendMessage")]
        public async Task SendMessage(string user, string message) {
            await Clients.All.SendAsync("ReceiveMessage", user, message);
        }
    }
}
