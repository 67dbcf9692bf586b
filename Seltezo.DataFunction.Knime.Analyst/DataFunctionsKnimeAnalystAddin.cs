/*
 * Extends the data function add-in with KNIME support by overriding its registration hooks. Each
 * override first calls the base implementation, which keeps the inherited registrations, and then
 * adds KNIME items: an executor, two preference types, view pairings, two tools and a login panel
 * factory.
 */
using System.Windows.Forms;
using Seltezo.DataFunction.Addin;
using Seltezo.DataFunction.Context;
using ApplicationContext = Seltezo.DataFunction.Context.ApplicationContext;
using Seltezo.DataFunction.DataFunctionExecutors;
using Seltezo.DataFunction.Knime.Analyst;
using Seltezo.DataFunction.Presenters;
using Seltezo.DataFunction.Providers.Knime;
using Seltezo.DataFunction.TypeIdentifiers;
using Seltezo.DataFunction.Views;
using Spotfire.Dxp.Application;
using Spotfire.Dxp.Application.Extension;
using static Spotfire.Dxp.Application.Extension.AddIn;
using log4net;

namespace Seltezo.DataFunction.Knime.Analyst
{
	public class DataFunctionsKnimeAnalystAddin : DataFunctionsAddin
	{
		private static ILog _logger = LogManager.GetLogger(typeof(DataFunctionsKnimeAnalystAddin));

		/// <summary>
		/// The executor is not constructed here. It is looked up in the application context as the
		/// value exported for the "knime" provider, then registered under that provider's data
		/// function type identifier.
		/// </summary>
		protected override void RegisterDataFunctionExecutors(DataFunctionExecutorRegistrar p_registrar)
		{
			base.RegisterDataFunctionExecutors(p_registrar);

			// register KNIME executor
			p_registrar.Register(TypeIdentifiersFactory.GetProviderDataFunctionTypeIdentifier("knime"),
				ApplicationContext.Context.GetProviderExportedValue<BaseProviderDataFunctionExecutor>("knime"));
		}

		protected override void RegisterPreferences(PreferenceRegistrar registrar)
		{
			base.RegisterPreferences(registrar);
			registrar.Register<KnimeProviderGeneralPreferences>();
			registrar.Register<KnimeProviderPreferences>();
		}

		protected override void RegisterViews(ViewRegistrar registrar)
		{
			base.RegisterViews(registrar);

			// Data functions administration view
			registrar.Register(typeof(Form), typeof(DataFunctionsAdministrationPresenter), typeof(DataFunctionsAdministrationView));
			// Each registration pairs a view base type with a presenter or model type and its
			// concrete view. Here the KNIME provider model is shown in a login form.
			registrar.Register(typeof(Form), typeof(KnimeProviderModel), typeof(KnimeLoginForm));
			registrar.Register(typeof(CustomPanelView), typeof(KnimeLoginPanelPresenter), typeof(KnimeLoginPanelView));
		}

		protected override void RegisterTools(ToolRegistrar registrar)
		{
			base.RegisterTools(registrar);
			registrar.Register(new KnimeProviderDataFunctionsAdministrationTool());
			registrar.Register(new KnimeLoginTool());
		}

		protected override void RegisterPanels(PanelRegistrar registrar)
		{
			base.RegisterPanels(registrar);
			registrar.Register(new KnimeLoginPanelFactory());
		}
	}
}
