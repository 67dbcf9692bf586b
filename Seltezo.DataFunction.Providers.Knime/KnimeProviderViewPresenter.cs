/*
 * Presents the KNIME provider in the data function UI and drives interactive login. MEF builds a
 * new presenter per import and injects the model exported under "knime". The constructor fills
 * that model from the stored preferences and calls Validate, which may log in straight away with
 * saved credentials. Login shows the login form modally and, on success, writes the credentials
 * back to the preferences.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows.Forms;
using Seltezo.DataFunction.License;
using Seltezo.DataFunction.Models;
using Seltezo.DataFunction.Preferences;
using Seltezo.DataFunction.Presenters;
using Seltezo.DataFunction.Context;
using ApplicationContext = Seltezo.DataFunction.Context.ApplicationContext;

namespace Seltezo.DataFunction.Providers.Knime
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("knime", typeof(ProviderViewPresenter))]
    public class KnimeProviderViewPresenter : ProviderViewPresenter
    {
        /// <summary>
        /// Typed view of the base ProviderModel. The getter returns null if the base holds a model
        /// of another type.
        /// </summary>
        private KnimeProviderModel InnerProviderModel
        {
            get { return ProviderModel as KnimeProviderModel; }
            set { ProviderModel = value; }
        }

        [ImportingConstructor]
        public KnimeProviderViewPresenter([Import("knime", typeof(BaseProviderModel))]KnimeProviderModel p_providerModel) : base(p_providerModel, "knime")
        {
            var providerPreferences = ApplicationContext.Context.GetProviderPreference<KnimeProviderPreferences>("knime");
            InnerProviderModel.Initialize(ApplicationContext.Context.GetGeneralPreferences<KnimeProviderGeneralPreferences>("knime").DefaultLibraryPath);

            InnerProviderModel.ServerUrl = providerPreferences.BaseUrlServer;
            InnerProviderModel.Username = providerPreferences.Username;
            InnerProviderModel.EncryptedPassword = providerPreferences.Password;
            InnerProviderModel.SaveCredentials = providerPreferences.SaveCredentials;
            // Validate logs in when the stored values pass its checks, so IsAuthenticated can
            // already be true here.
            InnerProviderModel.Validate();

            IsAuthenticated = InnerProviderModel.IsAuthenticated;
        }

        public override void Login()
        {
            using (KnimeLoginForm loginForm = new KnimeLoginForm(InnerProviderModel))
            {
                loginForm.ShowDialog();
            }
            // Authentication is read from the model after the dialog closes.
            IsAuthenticated = ProviderModel.IsAuthenticated;

            if (IsAuthenticated)
            {
                KnimeProviderPreferences providerPreferences = ApplicationContext.Context.GetProviderPreference<KnimeProviderPreferences>("knime");
                providerPreferences.Username = ProviderModel.Username;
                providerPreferences.SaveCredentials = ProviderModel.SaveCredentials;
                // Uses the same persistence order as the login tool. With SaveCredentials off, the
                // preferences are saved with a blank password before the encrypted one is put back
                // unsaved. With it on, they are saved after the password is set.
                if (!providerPreferences.SaveCredentials)
                {
                    providerPreferences.Password = "";
                    providerPreferences.Save();
                }
                providerPreferences.Password = ProviderModel.EncryptedPassword;
                if (providerPreferences.SaveCredentials)
                    providerPreferences.Save();
            }
        }
    }
}
