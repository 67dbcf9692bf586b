/*
 * Exposes a license-gated Spotfire tool that, when run, yields a presenter for administering one
 * provider's data functions. Enabling and visibility share one check, which resolves that
 * provider's preferences through the preference manager and passes them to the license helper.
 * Execution repeats the check before yielding the presenter.
 */
using System;
using System.Collections.Generic;
using Seltezo.DataFunction.Context;
using Seltezo.DataFunction.License;
using Seltezo.DataFunction.Preferences;
using Seltezo.DataFunction.Presenters;
using Spotfire.Dxp.Application;
using Spotfire.Dxp.Application.Extension;
using Spotfire.Dxp.Framework.License;
using Spotfire.Dxp.Framework.Preferences;

namespace Seltezo.DataFunction.Tools
{
    public abstract class BaseDataFunctionsAdministrationTool : CustomTool<AnalysisApplication>
    {
        private readonly string _providerName;
        protected BaseDataFunctionsAdministrationTool(string p_providerName, LicensedFunction p_licensedFunction, string p_menuName = @"Seltezo data functions administration")
            : base(p_menuName, p_licensedFunction)
        { _providerName = p_providerName; }
        protected override bool IsEnabledCore(AnalysisApplication context)
        {
            // Registers the current application before the preference manager and exported
            // preferences are requested from the same context.
            ApplicationContext.Context.SetServiceProvider(context);
            var codePreferenceManager = ApplicationContext.Context.GetService<PreferenceManager>();
            // The concrete preferences type is only known at run time from the provider's exported
            // value, so the generic GetPreference is closed over it by reflection and its result
            // cast back to the common base type.
            var mi = codePreferenceManager.GetType().GetMethod("GetPreference").MakeGenericMethod(new[] { ApplicationContext.Context.GetProviderExportedValue<GeneralDataFunctionPreferences>(_providerName).GetType() });

            return LicenseHelper.CheckLicense(_providerName, mi.Invoke(codePreferenceManager, null) as GeneralDataFunctionPreferences, context);
        }
        protected override bool IsVisibleCore(AnalysisApplication context) { return IsEnabledCore(context); }
        protected override bool GetSupportsPromptingCore() { return true; }
        protected override IEnumerable<object> ExecuteAndPromptCore(AnalysisApplication context)
        {
            if (!IsEnabled(context))
            {
                throw new ApplicationException($"{_providerName.Substring(0, 1).ToUpper()}{_providerName.Substring(1)} Seltezo datafunction license expired. Please contact Seltezo Support for renewal.");
            }
            var presenter = new DataFunctionsAdministrationPresenter(_providerName);
            // Because this is an iterator, nothing here, including the enablement check above,
            // runs until the caller enumerates the result.
            yield return presenter;
        }
    }
}
