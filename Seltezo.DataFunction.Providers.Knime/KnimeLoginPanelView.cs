/*
 * Adds one read method to the shared login panel view. GetCredentials, matched case-insensitively,
 * returns the presenter's credentials serialized as JSON, and every other method name falls
 * through to the base ReadCore.
 */
using System;
using Seltezo.DataFunction.Presenters;
using Spotfire.Dxp.Application.Layout;

using Spotfire.Dxp.Framework.Preferences;
using Newtonsoft.Json;
using Seltezo.DataFunction.Context;
using Seltezo.DataFunction.Views;
using System.Windows.Forms;
using System.ComponentModel.Composition;
using Seltezo.DataFunction.TypeIdentifiers;

namespace Seltezo.DataFunction.Providers.Knime
{
    public class KnimeLoginPanelView:LoginPanelView
    {
        /// <summary>
        /// Kept as the concrete presenter type so GetCredentials is reachable without casting the
        /// base presenter.
        /// </summary>
        private readonly KnimeLoginPanelPresenter _knimePresenter;
        public KnimeLoginPanelView(KnimeLoginPanelPresenter p_presenter) :base(p_presenter)
        {
            _knimePresenter = p_presenter;
        }

        protected override string ReadCore(string method, string args, LoginPanelPresenter snapshotNode)
        {
            if (method.Equals("GetCredentials", StringComparison.OrdinalIgnoreCase))
            {
                return JsonConvert.SerializeObject(_knimePresenter.GetCredentials());
            }
            return base.ReadCore(method, args, snapshotNode);

        }
    }
}
