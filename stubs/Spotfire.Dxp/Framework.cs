// Stand-in for the analytics host's framework API (application model, type identifiers, licences,
// persistence): only the members the add-in calls, doing the host's plain work.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Spotfire.Dxp.Framework.ApplicationModel
{
    public delegate void ApplicationInvocation();

    /// <summary>
    /// The application thread: Invoke runs the call before it returns; ExecuteOnWorkerThread runs
    /// it on another thread.
    /// </summary>
    public class ApplicationThread
    {
        private readonly object _lock = new object();

        public void Invoke(ApplicationInvocation p_invocation)
        {
            lock (_lock)
            {
                p_invocation();
            }
        }

        public void ExecuteOnWorkerThread(string p_name, ApplicationInvocation p_invocation)
        {
            new Thread(() => p_invocation()) { Name = p_name, IsBackground = true }.Start();
        }
    }

    /// <summary>
    /// Keeps and prints the notifications it is given.
    /// </summary>
    public class NotificationService
    {
        public List<string> Notifications { get; } = new List<string>();

        public void AddInformationNotification(string p_title, string p_summary, string p_details)
        {
            Add("Information", p_title, p_summary, p_details);
        }

        public void AddWarningNotification(string p_title, string p_summary, string p_details)
        {
            Add("Warning", p_title, p_summary, p_details);
        }

        public void AddErrorNotification(string p_title, string p_summary, string p_details)
        {
            Add("Error", p_title, p_summary, p_details);
        }

        private void Add(string p_level, string p_title, string p_summary, string p_details)
        {
            string notification = p_level + ": " + p_title + ": " + p_summary;
            lock (Notifications)
            {
                Notifications.Add(notification);
            }
            Console.WriteLine(notification);
        }
    }
}

namespace Spotfire.Dxp.Framework.DocumentModel
{
    public class TypeIdentifier
    {
        public TypeIdentifier(string p_name, string p_displayName, string p_description)
        {
            Name = p_name;
            DisplayName = p_displayName;
            Description = p_description;
        }

        public string Name { get; }
        public string DisplayName { get; }
        public string Description { get; }
    }
}

namespace Spotfire.Dxp.Framework.License
{
    /// <summary>
    /// A plain value: the host's own licensing of a function is not modelled.
    /// </summary>
    public class LicensedFunction
    {
        public LicensedFunction(string p_name, string p_displayName, string p_description)
        {
            Name = p_name;
            DisplayName = p_displayName;
            Description = p_description;
        }

        public string Name { get; }
        public string DisplayName { get; }
        public string Description { get; }
    }
}

namespace Spotfire.Dxp.Framework.Persistence
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PersistenceVersionAttribute : Attribute
    {
        public PersistenceVersionAttribute(int p_major, int p_minor)
        {
            Major = p_major;
            Minor = p_minor;
        }

        public int Major { get; }
        public int Minor { get; }
    }
}
