/*
 * Runs a login dialog bound to a BaseProviderModel. Edits to the username, password and
 * save-credentials controls flow into the model through the change handlers, and the model's
 * PropertyChanged events flow back to enable or disable the Login button. A successful login
 * copies the credentials into the provider's preferences and then closes the dialog with OK.
 * OnLogin expects Model to have been set, either through the constructor or through the property.
 */
using Seltezo.DataFunction.Context;
using Seltezo.DataFunction.Models;
using static Spotfire.Dxp.Application.Extension.AddIn;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;
using ApplicationContext = Seltezo.DataFunction.Context.ApplicationContext;

namespace Seltezo.DataFunction.Views
{
    public partial class BaseLoginView : Form
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(BaseLoginView));

        protected BaseProviderModel _model;

        public BaseLoginView()
        {
            InitializeComponent();
            txtPassword.TextChanged += OnPasswordChanged;
            txtUsername.TextChanged += OnUsernameChanged;
        }
        /// <summary>
        /// This constructor runs the parameterless one first, so the TextChanged handlers are
        /// already attached and the text assignments below write the same values back into the
        /// model. With a null model the fields stay empty and Login stays disabled.
        /// </summary>
        public BaseLoginView(BaseProviderModel p_model, string p_providerName) : this()
        {
            ProviderName = p_providerName;
            if (p_model != null)
            {
                Model = p_model;
                txtPassword.Text = Model.Password;
                txtUsername.Text = Model.Username;
                chkSaveCredentials.Checked = Model.SaveCredentials;
            }
        }

        public string ProviderName { get; }

        /// <summary>
        /// Swapping the model moves the PropertyChanged subscription from the old instance to the
        /// new one, so only the current model drives the Login button. Assigning null only
        /// detaches.
        /// </summary>
        public BaseProviderModel Model
        {
            get { return _model; }
            set
            {
                if (_model != null)
                {
                    _model.PropertyChanged -= OnModelPropertyChanged;
                }
                _model = value;
                if (_model != null)
                {
                    _model.PropertyChanged += OnModelPropertyChanged;
                }
            }
        }

        protected virtual void OnModelPropertyChanged(object p_sender, PropertyChangedEventArgs p_e)
        {
            // Login is enabled only when both values are non-blank. For example, a username of
            // "bob" with a password of "   " keeps it disabled.
            btnLogin.Enabled = !(string.IsNullOrWhiteSpace(_model.Password) || string.IsNullOrWhiteSpace(_model.Username));
        }

        protected virtual void OnUsernameChanged(object sender, EventArgs e)
        {
            if (Model != null)
                Model.Username = txtUsername.Text;
        }

        protected virtual void OnPasswordChanged(object sender, EventArgs e)
        {
            if (Model != null)
                Model.Password = txtPassword.Text;
        }

        protected virtual void OnSaveCredentialsChanged(object sender, EventArgs e)
        {
            if (Model != null)
                Model.SaveCredentials = chkSaveCredentials.Checked;
        }

        protected virtual void OnLogin(object sender, EventArgs e)
        {
            try
            {
                btnLogin.Enabled = false;
                try
                {
                    // A failure inside Login is only logged. The outcome is then read from
                    // IsAuthenticated, so a thrown error shows the same "KO" message as a rejected
                    // login.
                    Model.Login();
                }
                catch (Exception ex)
                {
                    Logger.Error("Error during login : ", ex);
                }
                if (Model.IsAuthenticated) {
                    var preferences = ApplicationContext.Context.GetProviderPreference(ProviderName);
                    preferences.Username = Model.Username;
                    preferences.SaveCredentials = chkSaveCredentials.Checked;
                    // When credentials are not kept, the stored password is blanked and persisted.
                    // The encrypted password is then assigned in memory, but it is saved only when
                    // SaveCredentials is true.
                    if (!preferences.SaveCredentials)
                    {
                        preferences.Password = String.Empty;
                        preferences.Save();
                    }
                    preferences.Password = Model.EncryptedPassword;
                    if (preferences.SaveCredentials)
                    {
                        preferences.Save();
                    }
                    lblInfo.ForeColor = Color.Black;
                    lblInfo.Text = "Authentication OK";
                    // A one-shot 2000 ms WinForms timer lets the success message show before the
                    // dialog closes with OK. Stopping the timer in its first tick prevents a
                    // second Close.
                    var timer = new Timer()
                    {
                        Interval = 2000,
                    };
                    timer.Tick += (p_sender, p_args) =>
                    {
                        timer.Stop();
                        DialogResult = DialogResult.OK;
                        Close();
                    };
                    timer.Start();
                }
                else
                {
                    lblInfo.ForeColor = Color.Red;
                    lblInfo.Text = "Authentication KO";
                    btnLogin.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                // This catch is reached when the preference lookup or save throws, or when Model
                // is null. Login is re-enabled so the user can retry.
                lblInfo.ForeColor = Color.Red;
                lblInfo.Text = "Authentication KO : " + ex.Message;
                btnLogin.Enabled = true;
            }
        }

        protected void OnCancelClick(object sender, EventArgs e)
        {
            if (Model != null)
            {
                Model.Username = "";
                Model.Password = "";
            }
            DialogResult = DialogResult.Cancel;
            Close();
        }

        virtual public void Register(ViewRegistrar p_registrar)
        {
            // The provider's exported model is looked up by ProviderName only to get its runtime
            // type. This view's concrete type is then registered as the Form for that provider
            // type.
            var providerType = ApplicationContext.Context.GetProviderExportedValue<BaseProviderModel>(ProviderName).GetType();
            p_registrar.Register(typeof(Form), providerType, this.GetType());
        }
    }
}
