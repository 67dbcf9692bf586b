using System.ComponentModel.Composition;
using System.IO;
using Newtonsoft.Json;
using Seltezo.DataFunction.Context;
using Seltezo.DataFunction.Presenters;
using Seltezo.DataFunction.TypeIdentifiers;
using Spotfire.Dxp.Application;
using Spotfire.Dxp.Application.Extension;
using log4net;

namespace Seltezo.DataFunction.Providers.Knime
{
    /// <summary>
    /// The login panel of the Knime provider, shown by the executor in the web player when no
    /// login is possible with the stored credentials.
    /// </summary>
    [Export("knime", typeof(LoginPanelPresenter))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class KnimeLoginPanelPresenter : LoginPanelPresenter
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(KnimeLoginPanelPresenter));

        /// <summary>
        /// The stored user, without the password.
        /// </summary>
        public LoginDataModel GetCredentials()
        {
            var providerPreferences = ApplicationContext.Context.GetProviderPreference<KnimeProviderPreferences>(KnimeProviderModel.KnimeProviderName);
            return new LoginDataModel
            {
                Username = providerPreferences.Username,
                Password = string.Empty,
                SaveCredentials = providerPreferences.SaveCredentials
            };
        }

        /// <summary>
        /// Logs in on the stored server with the posted credentials and stores them by the same
        /// save-or-blank rule as the login tool.
        /// </summary>
        public override bool Login(string p_args)
        {
            var loginData = JsonConvert.DeserializeObject<LoginDataModel>(p_args);
            var providerPreferences = ApplicationContext.Context.GetProviderPreference<KnimeProviderPreferences>(KnimeProviderModel.KnimeProviderName);
            var model = new KnimeProviderModel(providerPreferences.BaseUrlServer, loginData.Username, loginData.Password)
            {
                SaveCredentials = loginData.SaveCredentials
            };
            if (!model.Validate())
            {
                Logger.Debug("Login on the panel failed for " + loginData.Username);
                return false;
            }
            providerPreferences.Username = model.Username;
            providerPreferences.SaveCredentials = model.SaveCredentials;
            if (!providerPreferences.SaveCredentials)
            {
                providerPreferences.Password = "";
                providerPreferences.Save();
            }
            providerPreferences.Password = model.EncryptedPassword;
            if (providerPreferences.SaveCredentials)
                providerPreferences.Save();
            return true;
        }

        /// <summary>
        /// Runs the document's Knime data functions again, as the login tool does.
        /// </summary>
        public override void RefreshDataFunctions()
        {
            var analysisApplication = ApplicationContext.Context.GetService<AnalysisApplication>();
            if (analysisApplication != null && analysisApplication.Document != null)
            {
                foreach (var dataFunction in analysisApplication.Document.Data.DataFunctions)
                {
                    if (dataFunction.DataFunctionDefinition.ServiceType.Equals(TypeIdentifiersFactory.GetProviderDataFunctionTypeIdentifier(KnimeProviderModel.KnimeProviderName)))
                    {
                        dataFunction.Execute();
                    }
                }
            }
        }

        /// <summary>
        /// The panel's page: a login form shipped as a resource.
        /// </summary>
        public override HttpContent GetLoginPanelSource(string path)
        {
            using (Stream page = typeof(KnimeLoginPanelPresenter).Assembly.GetManifestResourceStream("Seltezo.DataFunction.Providers.Knime.LoginPanel.html"))
            using (var data = new MemoryStream())
            {
                page.CopyTo(data);
                return new HttpContent("text/html", data.ToArray());
            }
        }
    }
}
