// Stand-in for the analytics host's application: its services, its document with pages, panels and
// data functions.
using System;
using System.Collections.Generic;
using System.Linq;
using Spotfire.Dxp.Application.Extension;
using Spotfire.Dxp.Application.Layout;
using Spotfire.Dxp.Data;
using Spotfire.Dxp.Data.Export;
using Spotfire.Dxp.Framework.ApplicationModel;
using Spotfire.Dxp.Framework.DocumentModel;
using Spotfire.Dxp.Framework.Library;
using Spotfire.Dxp.Framework.Preferences;

namespace Spotfire.Dxp.Application
{
    /// <summary>
    /// The host's application: the services it gives (itself, preferences read from a file, the
    /// library, the application thread and notifications) and its document.
    /// </summary>
    public class AnalysisApplication : IServiceProvider
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public AnalysisApplication(string p_preferencesFile)
        {
            _services[typeof(AnalysisApplication)] = this;
            _services[typeof(PreferenceManager)] = new PreferenceManager(p_preferencesFile);
            _services[typeof(LibraryManager)] = new LibraryManager();
            _services[typeof(ApplicationThread)] = new ApplicationThread();
            _services[typeof(NotificationService)] = new NotificationService();
        }

        public Document Document { get; } = new Document();

        /// <summary>
        /// The executors the add-ins registered, by the type identifier they run.
        /// </summary>
        public Dictionary<TypeIdentifier, CustomDataFunctionExecutor> DataFunctionExecutors { get; } = new Dictionary<TypeIdentifier, CustomDataFunctionExecutor>();

        public object GetService(Type p_serviceType)
        {
            object service;
            return _services.TryGetValue(p_serviceType, out service) ? service : null;
        }

        public T GetService<T>() where T : class
        {
            return GetService(typeof(T)) as T;
        }

        public DataWriter CreateDataWriter(DataWriterTypeIdentifier p_type)
        {
            // The type argument is ignored: this stub always returns its own text-table writer,
            // whereas the host creates a writer of the requested kind.
            return new DataWriter();
        }
    }

    public class Document
    {
        public List<Page> Pages { get; } = new List<Page> { new Page() };
        public DataManager Data { get; } = new DataManager();
    }
}

namespace Spotfire.Dxp.Application.Layout
{
    public enum PanelRegion
    {
        Left,
        Right,
        Top,
        Bottom
    }

    public enum PanelState
    {
        Docked,
        Collapsed,
        Hidden
    }

    public class DockingPlacement
    {
        public DockingPlacement(PanelRegion p_region)
        {
            Region = p_region;
        }

        public PanelRegion Region { get; }
    }

    public class Page
    {
        public PanelCollection Panels { get; } = new PanelCollection();
    }

    public class PanelCollection : List<CustomPanel>
    {
        public bool TryGetPanel<T>(out T p_panel) where T : CustomPanel
        {
            p_panel = this.OfType<T>().FirstOrDefault();
            return p_panel != null;
        }

        public T AddNew<T>() where T : CustomPanel
        {
            T panel = Activator.CreateInstance<T>();
            Add(panel);
            return panel;
        }
    }
}
