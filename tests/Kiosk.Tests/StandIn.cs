using Microsoft.AspNetCore.Builder;
using System;
using System.Net;
using System.Net.Sockets;

namespace Kiosk.Tests
{
    /// <summary>
    /// Starts a stand-in server of stubs/Servers on a free port of 127.0.0.1.
    /// </summary>
    internal static class StandIn
    {
        public static WebApplication Start(Func<int, WebApplication> create, out int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var app = create(port);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }
    }
}
