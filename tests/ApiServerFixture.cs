// Starts the stand-in API server (stubs/ApiServer) on a free port of 127.0.0.1 for a test
// collection and points the library at it through LANVINOR_API_URL (and LANVINOR_CAMERA_URL, for
// the cameras' snapshots). Shared by the test projects.
using System;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace LANVINOR.Tests
{
    /// <summary>
    /// Tests that talk to the server go in this collection: they share one server, seeded afresh
    /// from data.json, and never run in parallel (the library's Controller is global state).
    /// </summary>
    [CollectionDefinition(ApiServerFixture.Collection)]
    public class ApiServerCollection : ICollectionFixture<ApiServerFixture>
    {
    }

    public sealed class ApiServerFixture : IDisposable
    {
        public const string Collection = "ApiServer";

        private readonly WebApplication m_server;

        /// <summary>The server's address, e.g. "http://127.0.0.1:40123"; also set as LANVINOR_API_URL and LANVINOR_CAMERA_URL.</summary>
        public string Url { get; }

        public ApiServerFixture()
        {
            int port = FreePort();
            Url = "http://127.0.0.1:" + port;
            m_server = LANVINOR.ApiServer.Server.Build(port);
            m_server.StartAsync().Wait();
            Environment.SetEnvironmentVariable("LANVINOR_API_URL", Url);
            Environment.SetEnvironmentVariable("LANVINOR_CAMERA_URL", Url);
        }

        /// <summary>A port of 127.0.0.1 that nothing listens on.</summary>
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("LANVINOR_API_URL", null);
            Environment.SetEnvironmentVariable("LANVINOR_CAMERA_URL", null);
            m_server.StopAsync().Wait();
            m_server.DisposeAsync().AsTask().Wait();
        }
    }
}
