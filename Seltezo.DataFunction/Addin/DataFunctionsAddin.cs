using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using Seltezo.DataFunction.Configuration;
using Seltezo.DataFunction.Context;
using Spotfire.Dxp.Application.Extension;

namespace Seltezo.DataFunction.Addin
{
    public abstract class DataFunctionsAddin : AddIn
    {
        /// <summary>
        /// The static constructor runs before the first instance is created, so the resolve hook is
        /// in place before the constructor loads provider assemblies.
        /// </summary>
        static DataFunctionsAddin()
        {
            // Won't work for all cases, but solves most of the issues. For more complex add-ins,
            // this subscription has to be made earlier than the add-in itself is instantiated.
			AppDomain.CurrentDomain.AssemblyResolve += Current_AssemblyResolve;
        }
		
        protected DataFunctionsAddin()
        {
            // Configuration is read from "<add-in assembly path>.config" beside the concrete
            // add-in's DLL, not from the host's own config.
            var configurationFileMap = new ConfigurationFileMap(GetType().Assembly.Location + ".config");
            var section = ConfigurationManager.OpenMappedMachineConfiguration(configurationFileMap).GetSection("seltezoDataFunction");
            // A missing section yields null here, and Init then throws.
            var configuration = (SeltezoDataFunctionConfiguration) section;
            ApplicationContext.Context.Init(configuration);
        }

        protected override void RegisterApplicationEventHandlers(ApplicationEventHandlerRegistrar registrar)
        {
            base.RegisterApplicationEventHandlers(registrar);
            registrar.Register(new ApplicationInstanceCreatedHandler());
        }

        /// <summary>
        /// Resolves any assembly the runtime cannot find by its simple name, e.g. "Helper,
        /// Version=..." to "&lt;add-in dir&gt;\Helper.dll".
        /// </summary>
        private static Assembly Current_AssemblyResolve(object p_sender, ResolveEventArgs p_args)
        {
            try
            {
                return Assembly.LoadFile(Path.GetDirectoryName(typeof (DataFunctionsAddin).Assembly.Location) + Path.DirectorySeparatorChar + new AssemblyName(p_args.Name).Name + ".dll");	
            }
            catch (Exception) {
                // Avoid listing all the helper assemblys in the AddIn.Dependencies manifest element; will solve most assembly resolution issues
            }
            // Returning null lets other handlers or the default failure proceed.
            return null;
        }

    }
}
