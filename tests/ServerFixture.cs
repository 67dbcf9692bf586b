using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Knime.Server.Stub;
using Xunit;

namespace Seltezo.Tests
{
    /// <summary>
    /// The workflow server's stand-in, started in-process on a free loopback port with the example
    /// workflows.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public const string User = "analyst";
        public const string Password = "s3cret";

        public ServerFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new KnimeServer(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "workflows"), User, Password);
            Server.Start();
        }

        public KnimeServer Server { get; }

        public string Url => Server.Url;

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}

namespace Seltezo.Tests
{
    /// <summary>
    /// The tests that share the stand-in server (and the job count it keeps) run one at a time.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
