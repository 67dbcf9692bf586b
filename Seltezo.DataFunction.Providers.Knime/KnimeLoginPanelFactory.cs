/*
 * Defines the login panel type. The base constructor receives the provider's login panel type
 * identifier, an icon, right-side docking, docked state and the licensed function tied to the
 * panel, and CreateCore supplies the presenter.
 */
using Seltezo.DataFunction.Context;
using Seltezo.DataFunction.Properties;
using Seltezo.DataFunction.Presenters;
using System;

using System.ComponentModel.Composition;
using Seltezo.DataFunction.TypeIdentifiers;
using Spotfire.Dxp.Application.Extension;
using Spotfire.Dxp.Application.Layout;

namespace Seltezo.DataFunction.Providers.Knime
{
    public class KnimeLoginPanelFactory :
       CustomPanelFactory<KnimeLoginPanelPresenter>
    {
        public KnimeLoginPanelFactory()
            : base(TypeIdentifiersFactory.GetProviderLoginPanelTypeIdentifier("knime"), Resources.squared_logotsp, new DockingPlacement(PanelRegion.Right), PanelState.Docked, KnimeDataFunctionLicense.Functions.DataFunctionLicense)
        {

        }
        /// <summary>
        /// Returns a new presenter on each call.
        /// </summary>
        protected override KnimeLoginPanelPresenter CreateCore(IServiceProvider context)
        {
            return new KnimeLoginPanelPresenter();
        }
    }
}
