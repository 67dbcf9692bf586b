using System.Text;
using System.Web;
using System.Web.UI;
using Seltezo.DataFunction.Providers.Knime;
using Spotfire.Dxp.Web.Forms;

namespace Seltezo.DataFunction.Knime.WebPlayer.Views
{
    /// <summary>
    /// Custom wizard prompt control page for KNIME.
    /// </summary>
    public class KnimeWebLoginPage : CustomWizardPromptControlPage
    {
        /// <summary>
        /// Shared with the form that created this page, so validation writes the entered
        /// credentials straight into the model the provider uses.
        /// </summary>
        private KnimeProviderModel _model;

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public KnimeWebLoginPage(KnimeProviderModel p_model)
            : base(KnimeProviderModel.ProviderLabel + " Data Function Login")
        {
            _model = p_model;
        }

        #endregion

        #region Protected Overridable Methods

        /// <summary>
        /// Captures the custom web prompt's HTML output.
        /// </summary>
        /// <param name="writer">An HtmlTextWriter used to render the custom web prompt HTML.</param>
        protected override void OnGetContentsCore(HtmlTextWriter writer)
        {
            // The label is written without encoding, so it is emitted as raw HTML.
            writer.WriteLine("Please enter your " + KnimeProviderModel.ProviderLabel + " credentials used by Seltezo Data Function  :");
            writer.WriteLine("<table width=\"100%\">");
            // Model values are attribute-encoded so quotes or angle brackets in them cannot break
            // out of the value attribute.
            writer.WriteLine("<tr><td width=\"20%\">User name:</td><td width=\"80%\"><input style=\"width:75%;\" type=\"text\" name=\"user\" value=\"" + HttpUtility.HtmlAttributeEncode(_model.Username) + "\"></td></tr>");
            // The stored password is written back into the field's value, so it is present in the
            // page source.
            writer.WriteLine("<tr><td width=\"20%\">Password:</td> <td width=\"80%\"><input style=\"width:75%;\" type=\"password\" name=\"password\" value=\"" + HttpUtility.HtmlAttributeEncode(_model.Password) + "\"></td></tr>");
            // The server field is disabled, so browsers do not post it; only "user" and "password"
            // are read back in validation.
            writer.WriteLine("<tr><td width=\"20%\">Server:</td>   <td width=\"80%\"><input style=\"width:100%;\" type=\"text\" disabled=\"disabled\" name=\"uri\" value=\"" + HttpUtility.HtmlAttributeEncode(_model.ServerUrl) + "\"></td></tr>");
            writer.WriteLine("</table>");
        }

        /// <summary>
        /// Invoked by system when the custom web prompt has been displayed to the user.
        /// </summary>
        /// <param name="data">FormData instance.</param>
        protected override void OnLeavePageCore(FormData data)
        {
        }

        /// <summary>
        /// Invoked by the system to validate the user's clickstream. 
        /// </summary>
        /// <param name="p_data">Instance of the FormData object.</param>
        /// <returns>True if validation passes; otherwise, false.</returns>
        protected override bool OnValidatePromptCore(FormData p_data)
        {
            // The model is overwritten before validation, so it keeps the entered values even when
            // validation fails.
            _model.Username = p_data.GetStringValue("user");
            _model.Password = p_data.GetStringValue("password");

            // Reset on every attempt so a message from an earlier failure does not survive a later
            // one.
            ErrorMessage = "No error";
            try
            {
                return _model.Validate();
            }
            catch (System.Exception e)
            {
                // Any exception counts as a failed login, and its message is what the user sees.
                ErrorMessage = e.Message;
            }

            // Reached only after an exception; a normal false from Validate returns above.
            return false;
        }

        /// <summary>
        /// Captures the client-side scripts used by the custom web prompt.
        /// </summary>
        /// <param name="builder">A StringBuilder instance to store any client-side script that is needed to support the custom web prompt functionality.</param>
        protected override void OnGetScriptsCore(StringBuilder builder) { }

        #endregion
    }
}
