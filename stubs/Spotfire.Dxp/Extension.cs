// Stand-in for the analytics host's extension API: the add-in with its registrars and the custom
// classes an add-in derives from. The host calls the public members that its doc comments name.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using Spotfire.Dxp.Application.Layout;
using Spotfire.Dxp.Data.DataFunctions;
using Spotfire.Dxp.Framework.DocumentModel;
using Spotfire.Dxp.Framework.License;

namespace Spotfire.Dxp.Application.Extension
{
    public abstract class AddIn
    {
        protected virtual void RegisterApplicationEventHandlers(ApplicationEventHandlerRegistrar registrar)
        {
        }

        protected virtual void RegisterDataFunctionExecutors(DataFunctionExecutorRegistrar registrar)
        {
        }

        protected virtual void RegisterPreferences(PreferenceRegistrar registrar)
        {
        }

        protected virtual void RegisterViews(ViewRegistrar registrar)
        {
        }

        protected virtual void RegisterTools(ToolRegistrar registrar)
        {
        }

        protected virtual void RegisterPanels(PanelRegistrar registrar)
        {
        }

        /// <summary>
        /// Host side: runs every registration of the add-in.
        /// </summary>
        public Registrars Register()
        {
            var registrars = new Registrars();
            RegisterApplicationEventHandlers(registrars.ApplicationEventHandlers);
            RegisterDataFunctionExecutors(registrars.DataFunctionExecutors);
            RegisterPreferences(registrars.Preferences);
            RegisterViews(registrars.Views);
            RegisterTools(registrars.Tools);
            RegisterPanels(registrars.Panels);
            return registrars;
        }

        public class Registrars
        {
            public ApplicationEventHandlerRegistrar ApplicationEventHandlers { get; } = new ApplicationEventHandlerRegistrar();
            public DataFunctionExecutorRegistrar DataFunctionExecutors { get; } = new DataFunctionExecutorRegistrar();
            public PreferenceRegistrar Preferences { get; } = new PreferenceRegistrar();
            public ViewRegistrar Views { get; } = new ViewRegistrar();
            public ToolRegistrar Tools { get; } = new ToolRegistrar();
            public PanelRegistrar Panels { get; } = new PanelRegistrar();
        }

        public class ApplicationEventHandlerRegistrar
        {
            public List<CustomApplicationEventHandler> Handlers { get; } = new List<CustomApplicationEventHandler>();

            public void Register(CustomApplicationEventHandler p_handler)
            {
                Handlers.Add(p_handler);
            }
        }

        public class DataFunctionExecutorRegistrar
        {
            public Dictionary<TypeIdentifier, CustomDataFunctionExecutor> Executors { get; } = new Dictionary<TypeIdentifier, CustomDataFunctionExecutor>();

            public void Register(TypeIdentifier p_typeIdentifier, CustomDataFunctionExecutor p_executor)
            {
                Executors.Add(p_typeIdentifier, p_executor);
            }
        }

        public class PreferenceRegistrar
        {
            public List<Type> PreferenceTypes { get; } = new List<Type>();

            public void Register<T>() where T : CustomPreference, new()
            {
                PreferenceTypes.Add(typeof(T));
            }
        }

        public class ViewRegistrar
        {
            /// <summary>
            /// The kind of view (Form, PromptControl, CustomPanelView), the model type and the view type.
            /// </summary>
            public List<Tuple<Type, Type, Type>> Views { get; } = new List<Tuple<Type, Type, Type>>();

            public void Register(Type p_viewKind, Type p_modelType, Type p_viewType)
            {
                Views.Add(Tuple.Create(p_viewKind, p_modelType, p_viewType));
            }

            /// <summary>
            /// Host side: the view registered for a model, created on it, or null.
            /// </summary>
            public object CreateView(object p_model)
            {
                Tuple<Type, Type, Type> view = Views.FirstOrDefault(p_view => p_view.Item2.IsInstanceOfType(p_model));
                return view == null ? null : Activator.CreateInstance(view.Item3, p_model);
            }
        }

        public class ToolRegistrar
        {
            public List<object> Tools { get; } = new List<object>();

            public void Register<T>(CustomTool<T> p_tool)
            {
                Tools.Add(p_tool);
            }
        }

        public class PanelRegistrar
        {
            public List<object> Factories { get; } = new List<object>();

            public void Register<T>(CustomPanelFactory<T> p_factory) where T : CustomPanel
            {
                Factories.Add(p_factory);
            }
        }
    }

    public abstract class CustomApplicationEventHandler
    {
        protected virtual void OnApplicationInstanceCreated(AnalysisApplication p_application)
        {
        }

        /// <summary>
        /// Host side: an application was created.
        /// </summary>
        public void ApplicationInstanceCreated(AnalysisApplication p_application)
        {
            OnApplicationInstanceCreated(p_application);
        }
    }

    public abstract class CustomTool<T>
    {
        protected CustomTool(string p_menuText, LicensedFunction p_licensedFunction)
        {
            // The licensed function is dropped, so in this stub a tool is never gated by a
            // license, whereas the host keeps tools whose licensed function the user lacks from
            // being used.
            MenuText = p_menuText;
        }

        public string MenuText { get; }

        public bool IsEnabled(T p_context)
        {
            return IsEnabledCore(p_context);
        }

        /// <summary>
        /// Host side: runs the tool; each object yielded is a model to prompt for.
        /// </summary>
        public IEnumerable<object> ExecuteAndPrompt(T p_context)
        {
            return ExecuteAndPromptCore(p_context);
        }

        protected virtual bool IsEnabledCore(T p_context)
        {
            return true;
        }

        protected virtual bool IsVisibleCore(T p_context)
        {
            return true;
        }

        protected virtual bool GetSupportsPromptingCore()
        {
            return false;
        }

        protected virtual IEnumerable<object> ExecuteAndPromptCore(T p_context)
        {
            yield break;
        }
    }

    public abstract class CustomLicense
    {
        public class Functions
        {
            protected Functions()
            {
            }

            protected static LicensedFunction CreateLicensedFunction(string p_name, string p_displayName, string p_description)
            {
                return new LicensedFunction(p_name, p_displayName, p_description);
            }
        }
    }

    public class CustomTypeIdentifier : TypeIdentifier
    {
        internal CustomTypeIdentifier(string p_name, string p_displayName, string p_description)
            : base(p_name, p_displayName, p_description)
        {
        }
    }

    public abstract class CustomTypeIdentifiers
    {
        public static CustomTypeIdentifier CreateTypeIdentifier(string p_name, string p_displayName, string p_description)
        {
            return new CustomTypeIdentifier(p_name, p_displayName, p_description);
        }
    }

    public abstract class CustomDataFunctionExecutor
    {
        /// <summary>
        /// Host side: runs a data function; each object yielded is a model to prompt for.
        /// </summary>
        public IEnumerable<object> ExecuteFunction(DataFunctionInvocation p_invocation)
        {
            return ExecuteFunctionCore(p_invocation);
        }

        protected abstract IEnumerable<object> ExecuteFunctionCore(DataFunctionInvocation p_invocation);
    }

    /// <summary>
    /// A panel's content: a document of a MIME type.
    /// </summary>
    public class HttpContent
    {
        public HttpContent(string p_contentType, byte[] p_data)
        {
            ContentType = p_contentType;
            Data = p_data;
        }

        public string ContentType { get; }
        public byte[] Data { get; }
    }

    public abstract class CustomPanel
    {
        public bool Visible { get; set; }
    }

    public abstract class CustomPanelView
    {
    }

    public abstract class CustomPanelView<T> : CustomPanelView where T : CustomPanel
    {
        protected CustomPanelView(T p_panel)
        {
            Panel = p_panel;
        }

        public T Panel { get; }

        /// <summary>
        /// The client events the view raised, in order.
        /// </summary>
        public List<string> ClientEvents { get; } = new List<string>();

        /// <summary>
        /// Host side: a file of the panel's page was asked for.
        /// </summary>
        public HttpContent GetResource(string p_path, NameValueCollection p_query)
        {
            return GetResourceCore(p_path, p_query, Panel);
        }

        /// <summary>
        /// Host side: the page called a method that changes the panel.
        /// </summary>
        public void Modify(string p_method, string p_args)
        {
            ModifyCore(p_method, p_args, Panel);
        }

        /// <summary>
        /// Host side: the page called a method that reads from the panel.
        /// </summary>
        public string Read(string p_method, string p_args)
        {
            return ReadCore(p_method, p_args, Panel);
        }

        protected virtual void OnUpdateRequiredCore()
        {
        }

        protected virtual HttpContent GetResourceCore(string path, NameValueCollection query, T snapshotNode)
        {
            return null;
        }

        protected virtual void ModifyCore(string method, string args, T liveNode)
        {
        }

        protected virtual string ReadCore(string method, string args, T snapshotNode)
        {
            return null;
        }

        protected void InvokeClientEventHandler(string p_eventName)
        {
            // This stub only records the event name in ClientEvents; in the host, the call invokes
            // the handler that the panel's page registered under that name.
            ClientEvents.Add(p_eventName);
        }
    }

    public abstract class CustomPanelFactory<T> where T : CustomPanel
    {
        /// <summary>
        /// Every argument is discarded here, so this stub keeps no type identifier, image, docking
        /// placement, initial state or licensed function, all of which the host uses to identify,
        /// show and place the panel.
        /// </summary>
        protected CustomPanelFactory(CustomTypeIdentifier p_typeIdentifier, Bitmap p_image, DockingPlacement p_placement, PanelState p_state, LicensedFunction p_licensedFunction)
        {
        }

        /// <summary>
        /// Host side: creates a panel.
        /// </summary>
        public T Create(IServiceProvider p_context)
        {
            return CreateCore(p_context);
        }

        protected abstract T CreateCore(IServiceProvider p_context);
    }
}
