/*
 * Adds a Spotfire custom tool that checks the KNIME license and lets the user log in to the KNIME
 * server. Both the enablement check and the prompting run first register the analysis application
 * as the service provider of the shared ApplicationContext. Every preference and license access
 * then goes through ApplicationThread.Invoke. The prompting method is an iterator. It fills a
 * KnimeProviderModel from the stored preferences and yields it as the prompt. After the caller
 * resumes, it logs in, stores the credentials and runs the document's KNIME data functions again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows.Forms;
using Seltezo.DataFunction.Context;
using ApplicationContext = Seltezo.DataFunction.Context.ApplicationContext;
using Seltezo.DataFunction.License;
using Seltezo.DataFunction.Models;
using Seltezo.DataFunction.Preferences;
using Spotfire.Dxp.Application;
using Spotfire.Dxp.Application.Extension;
using Spotfire.Dxp.Data.DataFunctions;
using Spotfire.Dxp.Data.Import;
using log4net;
using Spotfire.Dxp.Framework.ApplicationModel;

namespace Seltezo.DataFunction.Providers.Knime
{
    public class KnimeLoginTool : CustomTool<AnalysisApplication>
    {
        #region Static Fields and Constants

        private static readonly ILog Logger = LogManager.GetLogger(typeof(KnimeLoginTool));

        #endregion Static Fields and Constants

        #region Constructors and Destructors

        public KnimeLoginTool(): base("Knime login tool", KnimeDataFunctionLicense.Functions.DataFunctionLicense)
        {

        }

        #endregion Constructors and Destructors

        protected override bool IsEnabledCore(AnalysisApplication context)
        {
            // SetServiceProvider must come first, because the GetService and preference lookups
            // below resolve through the provider set here.
            ApplicationContext.Context.SetServiceProvider(context);
            ApplicationThread thread = ApplicationContext.Context.GetService<ApplicationThread>();
            bool licenseOk = false;
            // The license check runs on the application thread. licenseOk is captured by the
            // lambda and read after Invoke returns, so it stays false if the check never sets it.
            thread.Invoke(() =>
            {
                licenseOk = LicenseHelper.CheckLicense("knime", ApplicationContext.Context.GetGeneralPreferences<KnimeProviderGeneralPreferences>("knime"), context);
            });
            return licenseOk;
        }

        protected override bool IsVisibleCore(AnalysisApplication context)
        {
            // Visibility follows the license, so without a valid license the tool is hidden rather
            // than shown disabled.
            return IsEnabledCore(context);
        }

        protected override bool GetSupportsPromptingCore()
        {
            // Returning true makes Spotfire call ExecuteAndPromptCore, whose yielded objects serve
            // as prompts.
            return true;
        }

        /// <summary>
        /// Executes and prompts core.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <exception cref="ApplicationException">Seltezo DataFunction license expire. Please contact Seltezo Support for renewal.</exception>
        protected override IEnumerable<object> ExecuteAndPromptCore(AnalysisApplication context)
        {
            // As an iterator, none of this body runs until enumeration starts. The license
            // exception therefore surfaces at the first MoveNext, not when the method is called.
            ApplicationContext.Context.SetServiceProvider(context);
            ApplicationThread thread = ApplicationContext.Context.GetService<ApplicationThread>();

            bool licenseOk = false;

            // The model is created outside the lambda so that both the Invoke block and the code
            // after the yield work on the same instance.
            KnimeProviderModel knimeProviderModel = new KnimeProviderModel();

            thread.Invoke(() =>
            {
                KnimeProviderPreferences providerPreferences = ApplicationContext.Context.GetProviderPreference<KnimeProviderPreferences>("knime");

                KnimeProviderGeneralPreferences knimePreferences = ApplicationContext.Context.GetGeneralPreferences<KnimeProviderGeneralPreferences>("knime");

                licenseOk = LicenseHelper.CheckLicense("knime", knimePreferences, context);

                // Initialize only records the default library path. The credentials are copied
                // from the stored provider preferences, with the password kept in its encrypted
                // form.
                knimeProviderModel.Initialize(knimePreferences.DefaultLibraryPath);
                knimeProviderModel.ServerUrl = providerPreferences.BaseUrlServer;
                knimeProviderModel.EncryptedPassword = providerPreferences.Password;
                knimeProviderModel.Username = providerPreferences.Username;
                knimeProviderModel.SaveCredentials = providerPreferences.SaveCredentials;
            });

            // The license is checked before the yield, so an unlicensed user never reaches the
            // prompt.
            if (!licenseOk)
            {
                throw new ApplicationException("Knime Seltezo datafunction license expired. Please contact Seltezo Support for renewal.");
            }

            // The model is handed out as the prompt. Code after this line runs only when the
            // caller resumes enumeration, and by then the prompt may have changed the username,
            // password or SaveCredentials.
            yield return knimeProviderModel;


            // A failed login is only logged. Validate below tries to log in again if the model
            // still reports not authenticated, and returns false if that also fails, which skips
            // saving and re-execution.
            try
            {
                knimeProviderModel.Login();
            }
            catch (Exception e)
            {
                Logger.Error("Error while login", e);
            }

            if (knimeProviderModel.Validate())
            {
                thread.Invoke(() =>
                {
                    licenseOk = LicenseHelper.CheckLicense("knime", ApplicationContext.Context.GetGeneralPreferences<KnimeProviderGeneralPreferences>("knime"), context);
                    KnimeProviderPreferences providerPreferences = ApplicationContext.Context.GetProviderPreference<KnimeProviderPreferences>("knime");
                    providerPreferences.Username = knimeProviderModel.Username;
                    providerPreferences.SaveCredentials = knimeProviderModel.SaveCredentials;
                    // When credentials are not to be kept, Save runs with a blank password and the
                    // encrypted password is put back afterwards without another Save. The stored
                    // copy stays blank while this preference object still holds the password. When
                    // credentials are kept, Save runs after the password is set.
                    if (!providerPreferences.SaveCredentials)
                    {
                        providerPreferences.Password = "";
                        providerPreferences.Save();
                    }
                    providerPreferences.Password = knimeProviderModel.EncryptedPassword;
                    if (providerPreferences.SaveCredentials)
                        providerPreferences.Save();
                });

                var analysisApplication = ApplicationContext.Context.GetService<AnalysisApplication>();

                if (analysisApplication != null && analysisApplication.Document != null)
                {
                    // Every data function of the open document whose service type equals the KNIME
                    // provider type is executed again, now with the logged-in model.
                    foreach (var dataFunction in analysisApplication.Document.Data.DataFunctions)
                    {
                        if (dataFunction.DataFunctionDefinition.ServiceType.Equals(TypeIdentifiers.TypeIdentifiersFactory.GetProviderDataFunctionTypeIdentifier("knime")))
                        {
                            dataFunction.Execute();
                        }
                    }
                }
            }
        }
    }
}
