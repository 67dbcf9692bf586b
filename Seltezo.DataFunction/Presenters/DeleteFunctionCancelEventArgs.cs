using System.ComponentModel;
using Seltezo.DataFunction.Models;

namespace Seltezo.DataFunction.Presenters
{
    /// <summary>
    /// Raised before a function is deleted; setting Cancel keeps it.
    /// </summary>
    public class DeleteFunctionCancelEventArgs : CancelEventArgs
    {
        public DeleteFunctionCancelEventArgs(ProviderFunctionCatalogElement p_function)
        {
            Function = p_function;
        }

        public ProviderFunctionCatalogElement Function { get; }
    }
}
