// Stand-in for the analytics host's web prompt API: wizard prompt controls of pages that render
// HTML and validate the form data posted back.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Web.UI;

namespace Spotfire.Dxp.Web.Forms
{
    public abstract class PromptControl
    {
    }

    public abstract class CustomWizardPromptControl : PromptControl
    {
        public List<CustomWizardPromptControlPage> Pages { get; } = new List<CustomWizardPromptControlPage>();

        protected void AddPage(CustomWizardPromptControlPage p_page)
        {
            Pages.Add(p_page);
        }
    }

    public abstract class CustomWizardPromptControlPage
    {
        protected CustomWizardPromptControlPage(string p_title)
        {
            Title = p_title;
        }

        public string Title { get; }

        public string ErrorMessage { get; protected set; }

        /// <summary>
        /// Host side: the page's HTML.
        /// </summary>
        public string GetContents()
        {
            using (var text = new StringWriter())
            using (var writer = new HtmlTextWriter(text))
            {
                OnGetContentsCore(writer);
                writer.Flush();
                return text.ToString();
            }
        }

        /// <summary>
        /// Host side: validates the data the user posted, then leaves the page when it is valid.
        /// </summary>
        public bool ValidatePrompt(FormData p_data)
        {
            bool valid = OnValidatePromptCore(p_data);
            if (valid)
            {
                OnLeavePageCore(p_data);
            }
            return valid;
        }

        protected abstract void OnGetContentsCore(HtmlTextWriter writer);

        protected abstract void OnLeavePageCore(FormData data);

        protected abstract bool OnValidatePromptCore(FormData data);

        protected abstract void OnGetScriptsCore(StringBuilder builder);
    }

    /// <summary>
    /// The values of a posted form, by field name.
    /// </summary>
    public class FormData
    {
        private readonly NameValueCollection _values;

        public FormData(NameValueCollection p_values)
        {
            _values = p_values;
        }

        public string GetStringValue(string p_name)
        {
            return _values[p_name];
        }
    }
}
