// The start of the add-ins: this program plays the analytics host's part and no more. It creates
// the add-in named on its command line from the add-in folder, runs its registrations, creates the
// application and hands it to the registered application event handlers, prints what was
// registered and runs the tool named on its command line the host's way.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Spotfire.Dxp.Application;
using Spotfire.Dxp.Application.Extension;
using Spotfire.Dxp.Web.Forms;

namespace Seltezo.Example
{
    public static class Host
    {
        /// <summary>
        /// The add-in classes, by the name given on the command line.
        /// </summary>
        private static readonly Dictionary<string, string> AddIns = new Dictionary<string, string>
        {
            { "analyst", "Seltezo.DataFunction.Knime.Analyst|Seltezo.DataFunction.Knime.Analyst.DataFunctionsKnimeAnalystAddin" },
            { "webplayer", "Seltezo.DataFunction.Knime.WebPlayer|Seltezo.DataFunction.WebPlayer.DataFunctionsKnimeWebPlayerAddin" }
        };

        public static int Main(string[] p_args)
        {
            if (p_args.Length < 2 || !AddIns.ContainsKey(p_args[0]))
            {
                Console.Error.WriteLine("usage: HostExample.exe <analyst|webplayer> <preferences file> [<tool class name>]");
                return 2;
            }
            string addInFolder = Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "..", "addin");
            AddIn addIn = CreateAddIn(Path.GetFullPath(addInFolder), p_args[0]);
            AddIn.Registrars registrars = addIn.Register();
            AnalysisApplication application = CreateApplication(registrars, p_args[1]);
            Console.WriteLine("Add-in " + addIn.GetType().FullName);
            Print(registrars, application);
            if (p_args.Length > 2)
            {
                RunTool(registrars, application, p_args[2]);
            }
            return 0;
        }

        /// <summary>
        /// Creates an add-in from the add-in folder, as the host loads it.
        /// </summary>
        public static AddIn CreateAddIn(string p_addInFolder, string p_name)
        {
            string[] addIn = AddIns[p_name].Split('|');
            Assembly assembly = Assembly.LoadFrom(Path.Combine(p_addInFolder, addIn[0] + ".dll"));
            return (AddIn)Activator.CreateInstance(assembly.GetType(addIn[1], true));
        }

        /// <summary>
        /// Creates the application with its preferences file, gives it the registered executors and
        /// hands it to the registered application event handlers.
        /// </summary>
        public static AnalysisApplication CreateApplication(AddIn.Registrars p_registrars, string p_preferencesFile)
        {
            var application = new AnalysisApplication(p_preferencesFile);
            foreach (var executor in p_registrars.DataFunctionExecutors.Executors)
            {
                application.DataFunctionExecutors[executor.Key] = executor.Value;
            }
            foreach (CustomApplicationEventHandler handler in p_registrars.ApplicationEventHandlers.Handlers)
            {
                handler.ApplicationInstanceCreated(application);
            }
            return application;
        }

        private static void Print(AddIn.Registrars p_registrars, AnalysisApplication p_application)
        {
            Console.WriteLine("Data function executors:");
            foreach (var executor in p_registrars.DataFunctionExecutors.Executors)
            {
                Console.WriteLine("  " + executor.Key.DisplayName + " (" + executor.Key.Name + "): " + executor.Value.GetType().Name);
            }
            Console.WriteLine("Preferences:");
            p_registrars.Preferences.PreferenceTypes.ForEach(p_type => Console.WriteLine("  " + p_type.Name));
            Console.WriteLine("Views:");
            p_registrars.Views.Views.ForEach(p_view => Console.WriteLine("  " + p_view.Item1.Name + " of " + p_view.Item2.Name + ": " + p_view.Item3.Name));
            Console.WriteLine("Tools:");
            foreach (CustomTool<AnalysisApplication> tool in p_registrars.Tools.Tools)
            {
                Console.WriteLine("  " + tool.GetType().Name + " \"" + tool.MenuText + "\": " + (tool.IsEnabled(p_application) ? "enabled" : "disabled"));
            }
            Console.WriteLine("Panels:");
            p_registrars.Panels.Factories.ForEach(p_factory => Console.WriteLine("  " + p_factory.GetType().Name));
        }

        /// <summary>
        /// Runs a tool the host's way: each model it yields is shown with the view registered for its
        /// type; a refusal prints its message.
        /// </summary>
        private static void RunTool(AddIn.Registrars p_registrars, AnalysisApplication p_application, string p_toolName)
        {
            var tool = p_registrars.Tools.Tools.OfType<CustomTool<AnalysisApplication>>().First(p_tool => p_tool.GetType().Name == p_toolName);
            Console.WriteLine("Running " + p_toolName);
            try
            {
                foreach (object model in tool.ExecuteAndPrompt(p_application))
                {
                    object view = p_registrars.Views.CreateView(model);
                    Console.WriteLine("  prompt for " + model.GetType().Name + ": " + (view == null ? "no view" : view.GetType().Name));
                    var form = view as Form;
                    if (form != null)
                    {
                        form.ShowDialog();
                    }
                    var prompt = view as CustomWizardPromptControl;
                    if (prompt != null)
                    {
                        prompt.Pages.ForEach(p_page => Console.WriteLine(p_page.GetContents()));
                    }
                }
            }
            catch (ApplicationException e)
            {
                Console.WriteLine("  refused: " + e.Message);
            }
        }
    }
}
