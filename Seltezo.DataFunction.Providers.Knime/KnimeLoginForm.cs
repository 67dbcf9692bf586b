using Seltezo.DataFunction.Views;

namespace Seltezo.DataFunction.Providers.Knime
{
    /// <summary>
    /// The login dialog of the Knime provider: the credentials typed in go to the model, and a
    /// successful login stores them in the "knime" preferences.
    /// </summary>
    public class KnimeLoginForm : BaseLoginView
    {
        public KnimeLoginForm(KnimeProviderModel p_model) : base(p_model, KnimeProviderModel.KnimeProviderName)
        {
            Text = KnimeProviderModel.ProviderLabel + " Login";
        }
    }
}
