using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Knime.Server.Stub;
using Seltezo.DataFunction.Configuration;
using Seltezo.DataFunction.Context;
using Seltezo.DataFunction.Providers.Knime;
using Spotfire.Dxp.Application;
using Xunit;
using ApplicationContext = Seltezo.DataFunction.Context.ApplicationContext;

namespace Seltezo.Tests
{
    /// <summary>
    /// What the tests share, joined as the program joins it: the workflow server's stand-in on a
    /// free loopback port, the add-in's context initialised from a config file naming both
    /// providers, and the host's application (its preferences file pointing at the server) handed
    /// to the application event handler.
    /// </summary>
    public class HostFixture : IDisposable
    {
        public const string User = "analyst";
        public const string Password = "s3cret";

        public HostFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new KnimeServer(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "workflows"), User, Password);
            Server.Start();

            Folder = Path.Combine(Path.GetTempPath(), "seltezo-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            PreferencesFile = Path.Combine(Folder, "preferences.ini");
            File.WriteAllText(PreferencesFile, "SeltezoKnimeDataFunction.Configuration.ServerUrl=" + Url + "\n");
            string configFile = Path.Combine(Folder, "addin.config");
            File.WriteAllText(configFile, @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""seltezoDataFunction"" type=""Seltezo.DataFunction.Configuration.SeltezoDataFunctionConfiguration, Seltezo.DataFunction"" />
  </configSections>
  <seltezoDataFunction>
    <add assemblyName=""Seltezo.DataFunction"" />
    <add assemblyName=""Seltezo.DataFunction.Providers.Knime"" />
  </seltezoDataFunction>
</configuration>");
            Configuration = (SeltezoDataFunctionConfiguration)ConfigurationManager.OpenMappedMachineConfiguration(new ConfigurationFileMap(configFile)).GetSection("seltezoDataFunction");
            ApplicationContext.Context.Init(Configuration);
            Application = new AnalysisApplication(PreferencesFile);
            new ApplicationInstanceCreatedHandler().ApplicationInstanceCreated(Application);
        }

        public KnimeServer Server { get; }

        public string Url => Server.Url;

        public string Folder { get; }

        public string PreferencesFile { get; }

        public SeltezoDataFunctionConfiguration Configuration { get; }

        public AnalysisApplication Application { get; }

        /// <summary>
        /// Stores credentials in the preferences as the login tool does, the password encrypted.
        /// </summary>
        public static void StoreCredentials(string p_username, string p_password)
        {
            var preferences = ApplicationContext.Context.GetProviderPreference<KnimeProviderPreferences>("knime");
            preferences.Username = p_username;
            preferences.Password = new KnimeProviderModel { Password = p_password }.EncryptedPassword;
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// The add-in's context is one per process, so the tests that use it run one at a time.
    /// </summary>
    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
