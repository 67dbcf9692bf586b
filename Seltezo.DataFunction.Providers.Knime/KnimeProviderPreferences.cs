/*
 * Holds the KNIME provider preferences under the SeltezoKnimeDataFunction category and
 * Configuration subcategory, adding a workflow timeout to the base preferences. The model reads
 * WorkflowTimeoutInSeconds on each ExecuteJob call and passes it to the client.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Seltezo.DataFunction.Preferences;
using Spotfire.Dxp.Framework.Persistence;
using Spotfire.Dxp.Framework.Preferences;

namespace Seltezo.DataFunction.Providers.Knime
{
    [Serializable]
    [Export(typeof(BaseProviderPreferences))]
    [Export("knime", typeof(BaseProviderPreferences))]
    [PersistenceVersion(1, 0)]
    public class KnimeProviderPreferences : BaseProviderPreferences
    {
        protected PreferenceProperty<int> _workflowTimeoutInSeconds;

        public override string Category
        {
            get { return "SeltezoKnimeDataFunction"; }
        }

        public override string SubCategory
        {
            get { return "Configuration"; }
        }

        public KnimeProviderPreferences()
        {
            // The timeout is registered through AddPreference under the name
            // WorkflowTimeoutInSeconds with a default of 600 seconds. The property below reads and
            // writes this field's Value.
            _workflowTimeoutInSeconds = AddPreference(new PreferenceProperty<int>("WorkflowTimeoutInSeconds", "1.0", PreferencePersistenceScope.TrustedGlobalOverridable, PreferenceUsage.FinalValue, 600));
        }
        
        public int WorkflowTimeoutInSeconds
        {
            get
            {
                return _workflowTimeoutInSeconds.Value;
            }
            set
            {
                _workflowTimeoutInSeconds.Value = value;
            }
        }
    }
}
