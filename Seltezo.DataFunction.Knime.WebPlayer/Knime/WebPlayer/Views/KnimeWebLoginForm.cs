using Seltezo.DataFunction.Providers.Knime;
using Spotfire.Dxp.Web.Forms;

namespace Seltezo.DataFunction.Knime.WebPlayer.Views
{
    /// <summary>
    /// Custom wizard prompt control for KNIME.
    /// </summary>
    public class KnimeWebLoginForm : CustomWizardPromptControl
    {
        /// <summary>
        /// The form has a single page, so this one page both shows the credentials and validates
        /// them.
        /// </summary>
        public KnimeWebLoginForm(KnimeProviderModel p_model)
        {
            this.AddPage(new KnimeWebLoginPage(p_model));
        }
    }
}
