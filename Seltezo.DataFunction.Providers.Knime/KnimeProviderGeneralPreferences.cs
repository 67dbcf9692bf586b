/*
 * Supplies the KNIME general preferences, exported to MEF under the "knime" contract and the
 * unnamed one. Its Category matches the one in KnimeProviderPreferences, and the login tool and
 * presenter read DefaultLibraryPath from it.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Seltezo.DataFunction.Preferences;
using Spotfire.Dxp.Framework.Persistence;

namespace Seltezo.DataFunction.Providers.Knime
{
    [Serializable]
    [Export(typeof(GeneralDataFunctionPreferences))]
    [Export("knime", typeof(GeneralDataFunctionPreferences))]
    [PersistenceVersion(1, 0)]
    public class KnimeProviderGeneralPreferences : GeneralDataFunctionPreferences
    {
        public KnimeProviderGeneralPreferences() : base("/Knime Data Functions") {}

        #region Overriden base general preference

        public override string Category
        {
            get { return "SeltezoKnimeDataFunction"; }
        }

        #endregion Overriden base general preference
    }
}
