using Seltezo.DataFunction.Addin;
using Seltezo.DataFunction.Context;
using Seltezo.DataFunction.DataFunctionExecutors;
using Seltezo.DataFunction.Providers.Knime;
using Seltezo.DataFunction.TypeIdentifiers;
using Seltezo.DataFunction.Knime.WebPlayer.Views;
using log4net;
using Spotfire.Dxp.Application;
using static Spotfire.Dxp.Application.Extension.AddIn;
using Spotfire.Dxp.Web.Forms;

namespace Seltezo.DataFunction.WebPlayer
{
    /// <summary>
    /// Provides implementation of the addin business logic supporting Data Function in Web Player.
    /// </summary>
    public class DataFunctionsKnimeWebPlayerAddin : DataFunctionsAddin
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(DataFunctionsKnimeWebPlayerAddin));

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DataFunctionsKnimeWebPlayerAddin()
        {
            //
            // Data Functions availability is depending on the host.
            //
            ApplicationContext.Context.IsWebPlayer = true;
        }

        #endregion

        #region Protected Overriden Methods

        /// <summary>
        /// Registers all data function executors. This method is internally used by the base class.
        /// </summary>
        /// <param name="p_registrar">The data function registrar.</param>
        protected override void RegisterDataFunctionExecutors(DataFunctionExecutorRegistrar p_registrar)
        {
            // The base registrations run first, then the "knime" executor is added to them.
            base.RegisterDataFunctionExecutors(p_registrar);

            // The same "knime" key selects both the type identifier and the exported executor, so
            // the two must stay in step.
            p_registrar.Register(
                TypeIdentifiersFactory.GetProviderDataFunctionTypeIdentifier("knime"),
                ApplicationContext.Context.GetProviderExportedValue<BaseProviderDataFunctionExecutor>("knime"));
        }

        /// <summary>
        /// Registers all data function preferences. This method is internally used by the base class.
        /// </summary>
        /// <param name="registrar">The preference registrar.</param>
        protected override void RegisterPreferences(PreferenceRegistrar registrar)
        {
            base.RegisterPreferences(registrar);

            // Both preference types are registered so each can be read and set for this provider.
            registrar.Register<KnimeProviderGeneralPreferences>();
            registrar.Register<KnimeProviderPreferences>();
        }

        /// <summary>
        /// Registers both, custom panels and custom panes in a data function addin. This method is automatically called internally to support this functionality.
        /// </summary>
        /// <param name="registrar">Instance of the view registrar.</param>
        protected override void RegisterViews(ViewRegistrar registrar)
        {
            base.RegisterViews(registrar);
            // Links the provider model to the web login form, so a prompt for this model is shown
            // with the form above.
            registrar.Register(
                typeof(PromptControl),
                typeof(KnimeProviderModel),
                typeof(KnimeWebLoginForm));
            // The login panel presenter is paired with its view here and given a factory in
            // RegisterPanels; both registrations are needed for the panel.
            registrar.Register(
                typeof(Spotfire.Dxp.Application.Extension.CustomPanelView),
                typeof(KnimeLoginPanelPresenter),
                typeof(KnimeLoginPanelView));
        }

        /// <summary>
        /// Registers all custom tools.
        /// </summary>
        /// <param name="registrar">Instance of the tool registrar.</param>
        protected override void RegisterTools(ToolRegistrar registrar)
        {
            base.RegisterTools(registrar);
            // The login tool is offered on the analysis application as a whole, not on a single
            // document node.
            registrar.Register<AnalysisApplication>(new KnimeLoginTool());
        }

        /// <summary>
        /// Helper method that registers panels in the Analysis application.
        /// </summary>
        /// <param name="registrar">The panel registrar.</param>
        protected override void RegisterPanels(PanelRegistrar registrar)
        {
            base.RegisterPanels(registrar);

            registrar.Register<KnimeLoginPanelPresenter>(new KnimeLoginPanelFactory()); 
        }

        #endregion
    }
}
