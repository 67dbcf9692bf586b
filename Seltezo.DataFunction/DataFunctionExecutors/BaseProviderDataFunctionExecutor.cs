using Spotfire.Dxp.Application.Extension;

namespace Seltezo.DataFunction.DataFunctionExecutors
{
    /// <summary>
    /// The host's executor of a provider's data functions.
    /// </summary>
    public abstract class BaseProviderDataFunctionExecutor : CustomDataFunctionExecutor
    {
        protected BaseProviderDataFunctionExecutor(string p_providerName, string p_providerLabel)
        {
            ProviderName = p_providerName;
            ProviderLabel = p_providerLabel;
        }

        public string ProviderName { get; }

        /// <summary>
        /// The provider's display name, which names the executor's type identifier.
        /// </summary>
        public string ProviderLabel { get; }
    }
}
