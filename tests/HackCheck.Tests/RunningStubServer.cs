using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Servers;
using System;
using System.Linq;

namespace HackCheck.Tests
{
    /// <summary>
    /// The stand-in servers (stubs/Servers) running in this process on a free port of 127.0.0.1.
    /// </summary>
    public sealed class RunningStubServer : IDisposable
    {
        private readonly WebApplication _app;

        public string Address { get; }

        public RunningStubServer()
        {
            // Port 0 lets the operating system choose a free port, so parallel runs don't collide.
            _app = StubServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
            _app.StartAsync().GetAwaiter().GetResult();
            // The real port is known only once the server has started, so the address is read from
            // the server's address feature after StartAsync.
            Address = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        }

        public void Dispose()
        {
            _app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)_app).Dispose();
        }
    }
}
