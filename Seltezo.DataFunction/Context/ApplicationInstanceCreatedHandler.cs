/*
 * Hooks the host's application-instance-created event, logs each new instance with its thread
 * service and hash code, and hands it to the shared ApplicationContext.
 */
using Seltezo.DataFunction.Context;
using log4net;
using Spotfire.Dxp.Application;
using Spotfire.Dxp.Application.Extension;
using Spotfire.Dxp.Framework.ApplicationModel;

namespace Seltezo.DataFunction.Context
{
    public class ApplicationInstanceCreatedHandler : CustomApplicationEventHandler
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof (ApplicationInstanceCreatedHandler));
        private AnalysisApplication _application;

        protected override void OnApplicationInstanceCreated(AnalysisApplication p_application)
        {
            Logger.Debug(string.Format("An application is created {0} with hashcode {1}", p_application.GetService<ApplicationThread>(), p_application.GetHashCode()));
            base.OnApplicationInstanceCreated(p_application);
            // Each new instance replaces the previous service provider, so notifications and
            // service lookups use the most recently created application.
            ApplicationContext.Context.SetServiceProvider(p_application);
            _application = p_application;
        }
    }
}
