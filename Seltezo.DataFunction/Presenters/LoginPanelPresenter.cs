using Spotfire.Dxp.Application.Extension;

namespace Seltezo.DataFunction.Presenters
{
    /// <summary>
    /// The login panel of a provider, shown where a login is needed and no dialog can be (the web
    /// player).
    /// </summary>
    public abstract class LoginPanelPresenter : CustomPanel
    {
        /// <summary>
        /// The panel's page, or a file of it.
        /// </summary>
        public abstract HttpContent GetLoginPanelSource(string path);

        /// <summary>
        /// Logs in with the credentials the page posted; true when it succeeded.
        /// </summary>
        public abstract bool Login(string p_args);

        /// <summary>
        /// Runs the provider's data functions of the document again, after a login.
        /// </summary>
        public abstract void RefreshDataFunctions();
    }
}
