/*
 * Keeps one Spotfire type identifier per provider name for data-function executors and another for
 * login panels, each cached in its own static dictionary. The Get methods return the cached
 * identifier or register one on first request. Registration looks up the provider's exported
 * executor or login presenter and builds the identifier from that type's full name, plus a display
 * name and description. A reverse lookup maps an executor identifier back to its provider name.
 */
using Seltezo.DataFunction.Context;
using Seltezo.DataFunction.DataFunctionExecutors;
using Seltezo.DataFunction.Presenters;
using Seltezo.DataFunction.Views;
using Spotfire.Dxp.Application.Extension;
using Spotfire.Dxp.Framework.DocumentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Seltezo.DataFunction.TypeIdentifiers
{
    /// <summary>
    /// The type identifier is used by Spotfire Library manager to identify the type of document.
    /// </summary>
    public sealed class TypeIdentifiersFactory : CustomTypeIdentifiers
	{
		/// <summary>
		/// Keyed by provider name; the shown code adds entries and never removes them.
		/// </summary>
		private static readonly Dictionary<string, CustomTypeIdentifier> DataFunctionExecutorsTypeIdentifiers = new Dictionary<string, CustomTypeIdentifier>();
		private static readonly Dictionary<string, CustomTypeIdentifier> LoginPanelTypeIdentifiers = new Dictionary<string, CustomTypeIdentifier>();

		public static CustomTypeIdentifier RegisterDataFunctionExecutorTypeIdentifier(string p_providerName)
		{
			BaseProviderDataFunctionExecutor executor = ApplicationContext.Context.GetProviderExportedValue<BaseProviderDataFunctionExecutor>(p_providerName);

			// Dictionary.Add throws ArgumentException if the provider is already registered, so
			// repeat requests should go through GetProviderDataFunctionTypeIdentifier.
			DataFunctionExecutorsTypeIdentifiers.Add(p_providerName, CustomTypeIdentifiers.CreateTypeIdentifier(executor.GetType().FullName, $"{executor.ProviderLabel} DataFunction Executor", $"Execute a {executor.ProviderLabel} as Spotfire DataFunction"));
			return DataFunctionExecutorsTypeIdentifiers[p_providerName];
		}

		public static CustomTypeIdentifier GetProviderDataFunctionTypeIdentifier(string p_providerName)
        {
			CustomTypeIdentifier typeIdentifier;
			if (!DataFunctionExecutorsTypeIdentifiers.TryGetValue(p_providerName, out typeIdentifier))
            {
				typeIdentifier = RegisterDataFunctionExecutorTypeIdentifier(p_providerName);
			}
			return typeIdentifier;
        }

		public static string GetProviderNameFromExecutorTypeIdentifier(TypeIdentifier p_dfDefinitionServiceType)
        {
			foreach (KeyValuePair<string, CustomTypeIdentifier> v in DataFunctionExecutorsTypeIdentifiers)
			{
				// Scans executor identifiers only, so a login panel identifier or an unregistered
				// one yields null.
				if (v.Value == p_dfDefinitionServiceType)
                {
					return v.Key;
                }
			}
			return null;
        }

		public static CustomTypeIdentifier GetProviderLoginPanelTypeIdentifier(string p_providerName)
        {
			CustomTypeIdentifier panelType = null;
			if (!LoginPanelTypeIdentifiers.TryGetValue(p_providerName, out panelType))
			{
				panelType = RegisterLoginPanelTypeIdentifier(p_providerName);
			}
			return panelType;
		}

		public static CustomTypeIdentifier RegisterLoginPanelTypeIdentifier(string p_providerName)
		{
			LoginPanelPresenter loginPanelPresenter = ApplicationContext.Context.GetProviderExportedValue<LoginPanelPresenter>(p_providerName);
			// Unlike the executor, the name and description are built from the provider name
			// rather than from a label on the export.
			LoginPanelTypeIdentifiers.Add(p_providerName, CustomTypeIdentifiers.CreateTypeIdentifier(loginPanelPresenter.GetType().FullName, p_providerName + " Login Panel", $"Panel for login on {p_providerName} service"));
			return LoginPanelTypeIdentifiers[p_providerName];
		}
	}
}
