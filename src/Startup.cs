/*
 * Configures the web host with MVC and SignalR services. The request pipeline applies a CORS
 * policy, maps the hub at /iSalesHub, and routes MVC controllers.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
namespace iSalesTicketExpress {
    public class Startup {
        public Startup() { }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services) {
            services.AddMvc();
            services.AddSignalR();
        }
        public void Configure(IApplicationBuilder app) {
            // CORS is added before the hub and MVC so their responses carry the headers. A missing
            // AllowedOrigins section gives an empty list, so no cross-origin caller is allowed.
            app.UseCors(x => x
                .WithOrigins(Program.Configuration.GetSection("AllowedOrigins").Get<string[]>() ?? new string[0])
                .AllowAnyMethod()
                .AllowAnyHeader());
            app.UseSignalR(routes => routes.MapHub<ISalesHub>("/iSalesHub"));
            app.UseMvc();
        }
    }

}
