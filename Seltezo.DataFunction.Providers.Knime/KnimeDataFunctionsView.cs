using System.ComponentModel.Composition;
using Seltezo.DataFunction.Presenters;
using Seltezo.DataFunction.Views;

namespace Seltezo.DataFunction.Providers.Knime
{
    /// <summary>
    /// The workflows of the Knime server, as a tree.
    /// </summary>
    [Export("knime", typeof(BaseProviderDataFunctionsView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class KnimeDataFunctionsView : BaseProviderDataFunctionsView
    {
        /// <summary>
        /// MEF uses this constructor and injects the presenter exported as "knime".
        /// </summary>
        [ImportingConstructor]
        public KnimeDataFunctionsView([Import("knime", typeof(ProviderViewPresenter))] ProviderViewPresenter p_presenter) : base(KnimeProviderModel.ProviderLabel, p_presenter)
        {
        }
    }
}
