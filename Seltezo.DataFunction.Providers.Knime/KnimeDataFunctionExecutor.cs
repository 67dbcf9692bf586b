/*
 * Runs a data function as a remote workflow job. Under a lock shared by all instances, it
 * registers the application as the service provider, checks the license and logs in. It then
 * creates a job from the definition's path setting, uploads each input as a multipart form part,
 * executes the job, and maps the returned values and downloaded tables to the invocation's
 * outputs. Login reads connection preferences into the provider model on the application thread
 * and writes accepted credentials back. Once the try block is entered, temporary files and the
 * server job are removed in finally, and results reach the caller only through SetOutput.
 */
using Seltezo.DataFunction.DataFunctionExecutors;
using Seltezo.DataFunction.Models;
using Seltezo.DataFunction.Preferences;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Spotfire.Dxp.Data.DataFunctions;
using log4net;
using Seltezo.DataFunction.Context;
using Spotfire.Dxp.Data;
using System.IO;
using System.Net.Http;

namespace Seltezo.DataFunction.Providers.Knime
{
    using Spotfire = global::Spotfire;
    /// <summary>
	/// Data Function implementation for Knime
	/// </summary>
	[Export(typeof(BaseProviderDataFunctionExecutor))]
    [Export("knime", typeof(BaseProviderDataFunctionExecutor))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class KnimeDataFunctionExecutor : BaseProviderDataFunctionExecutor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p_model">Knime provider model</param>
        [ImportingConstructor]
        public KnimeDataFunctionExecutor([Import("knime",typeof(BaseProviderModel))] BaseProviderModel p_model) :base("knime", "Knime")
        {
            // The as cast leaves _innerModel null when the imported model is not a
            // KnimeProviderModel, and every later model call goes through this field.
            _innerModel = p_model as KnimeProviderModel;
        }

        private KnimeProviderModel _innerModel = null;
        /// <summary>
        /// This lock is static, so the license check and login are serialized across all executor
        /// instances, and the NonShared creation policy creates one instance per import.
        /// </summary>
        private static readonly object LockObject = new Object();
        private static readonly ILog Logger = LogManager.GetLogger(typeof(KnimeDataFunctionExecutor));

        /// <summary>
        /// Function executing a Knime WF
        /// </summary>
        /// <param name="invocation">The invocation that describes the function to call</param>
        /// <returns></returns>
        protected override IEnumerable<object> ExecuteFunctionCore(DataFunctionInvocation invocation)
        {
            // The analysis application comes from the import context, and its ApplicationThread
            // runs the preference and document access below.
            var currentApp = (invocation.ImportContext.GetService<Spotfire.Dxp.Application.AnalysisApplication>());
            var applicationThread = currentApp.GetService<Spotfire.Dxp.Framework.ApplicationModel.ApplicationThread>();
            lock (LockObject)
            {

                // This must come before Login, which resolves ApplicationThread,
                // NotificationService and preferences through this shared context.
                Context.ApplicationContext.Context.SetServiceProvider(currentApp);
                Logger.Debug(string.Format("Checking license using app {0}", currentApp.GetHashCode()));
                var licenseOk = false;
                // licenseOk is read right after Invoke returns, so the check relies on Invoke
                // running the delegate to completion before returning.
                applicationThread.Invoke(() =>
                {
                    var pref = Seltezo.DataFunction.Context.ApplicationContext.Context.GetGeneralPreferences(ProviderName);
                    licenseOk = License.LicenseHelper.CheckLicense(ProviderName, pref);
                }
                );
                Logger.Debug("License is " + (licenseOk ? "OK" : "KO"));
                if (!licenseOk)
                {
                    // Throwing here ends the enumeration before any job is created.
                    throw new ApplicationException("Seltezo Knime datafunction License expired. Please Contact Seltezo Support for renewal.");
                }
                // Login logs and notifies its own errors and only reports the outcome here.
                bool loginOk = Login();
                if (!loginOk)
                {
                    // In the web player, a login panel is added to each page that lacks one and
                    // made visible on every page, then enumeration stops without creating a job.
                    if (Context.ApplicationContext.Context.IsWebPlayer)
                    {
                        applicationThread.Invoke(() =>
                        {
                            if (currentApp.Document != null)
                            {
                                foreach (var page in currentApp.Document.Pages)
                                {
                                    KnimeLoginPanelPresenter loginPanel = null;
                                    if (!page.Panels.TryGetPanel<KnimeLoginPanelPresenter>(out loginPanel))
                                    {
                                        loginPanel = page.Panels.AddNew<KnimeLoginPanelPresenter>();
                                    }

                                    loginPanel.Visible = true;
                                }
                            }
                        });
                        yield break;
                    }
                    else
                    {
                        // Elsewhere the provider model is the only item ever yielded; if the
                        // caller asks for the next item, execution resumes past the lock and goes
                        // on to create the job.
                        yield return _innerModel;
                    }
                }
            }
            // Settings throws if the definition has no "path" entry.
            var path = invocation.DataFunctionDefinition.Settings["path"];
            Logger.Debug("Creating job for " + path);
            // The server creates a job for the workflow at this path and returns its id as a
            // string.
            var jobId = _innerModel.CreateJobAndGetId(path);

            Logger.Debug("Job created with id " + jobId);
            // A blank id stops here, before the try block, so no outputs are set and no cleanup
            // runs.
            if (string.IsNullOrWhiteSpace(jobId))
            {
                yield break;
            }

            //Use a MultipartFormData Content to allow file to be upload as parameters
            using (var content = new MultipartFormDataContent("Upload----" + DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture)))
            {
                // Collects every temp path written for table inputs, for deletion in the finally
                // block.
                var tempFiles = new List<string>();
                // Stays false when no table input is read and every column or value input comes
                // out blank, which triggers the placeholder part below.
                var parameterAdded = false;
                try
                {
                    Logger.Debug("Setting input parameters for job " + jobId);
                    //Add inputs
                    foreach (InputParameter inputParam in invocation.DataFunctionDefinition.InputParameters)
                    {
                        DataRowReader dataReader;
                        // Parameters that the invocation supplies no reader for are skipped and
                        // send no form part.
                        if (invocation.TryGetInput(inputParam.Name, out dataReader))
                        {
                            if (inputParam.ParameterType == ParameterType.Table)
                            {
                                // GetTempFileName creates an empty .tmp file; the .sbdf name is a
                                // different path, so both are tracked.
                                var tempFileName = Path.GetTempFileName();
                                // Every ".tmp" in the path is replaced, so a temp name such as
                                // C:\Temp\tmp4F2A.tmp becomes C:\Temp\tmp4F2A.sbdf in the same
                                // folder.
                                var inputFileName = tempFileName.Replace(".tmp", ".sbdf");
                                tempFiles.Add(tempFileName);
                                tempFiles.Add(inputFileName);
                                using (var filestream = File.OpenWrite(inputFileName))
                                {
                                    // The input rows are written to that file in SBDF format
                                    // through the application's SBDF data writer, and the stream
                                    // is closed before the file is reopened for upload.
                                    currentApp.CreateDataWriter(Spotfire.Dxp.Data.Export.DataWriterTypeIdentifiers.SbdfDataWriter).Write(filestream, dataReader);
                                }
                                // The file is reopened for reading and added as a form part named
                                // after the input parameter.
                                content.Add(new StreamContent(File.OpenRead(inputFileName)), inputParam.Name);
                                parameterAdded = true;
                            }
                            if (inputParam.ParameterType == ParameterType.Column)
                            {
                                // Each row of the first column adds its value plus a literal
                                // backslash-n pair (two characters, not a newline), and a null
                                // cell adds only the pair, so rows 1, null, 3 give the text
                                // 1\n\n3\n.
                                var valueList = string.Empty;
                                while (dataReader.MoveNext())
                                {
                                    if (dataReader.Columns[0].Cursor.CurrentDataValue.ValidValue != null)
                                    {
                                        valueList += dataReader.Columns[0].Cursor.CurrentDataValue.ValidValue.ToString() + "\\n";
                                    }
                                    else
                                    {
                                        valueList += "\\n";
                                    }


                                }
                                // With no rows the text stays empty and no part is sent; any row,
                                // even a null one, makes it non-blank.
                                if (!string.IsNullOrWhiteSpace(valueList))
                                {
                                    content.Add(new StringContent(valueList, System.Text.Encoding.UTF8, "application/json"), inputParam.Name);
                                    parameterAdded = true;
                                }
                            }
                            if (inputParam.ParameterType == ParameterType.Value)
                            {
                                var value = string.Empty;
                                // All rows are concatenated with no separator, so a value of 4
                                // followed by 2 is sent as 42; a null cell adds nothing.
                                while (dataReader.MoveNext())
                                {
                                    value += dataReader.Columns[0].Cursor.CurrentDataValue.ValidValue?.ToString();
                                }
                                // A result that is empty or only whitespace, such as one from
                                // all-null cells, sends no part.
                                if (!string.IsNullOrWhiteSpace(value))
                                {
                                    content.Add(new StringContent(value, System.Text.Encoding.UTF8, "application/json"), inputParam.Name);
                                    parameterAdded = true;
                                }
                            }
                        }
                    }
                    //we still need to do a dummy content if there is no input parameter, otherwise we will get a null content exception
                    if (!parameterAdded)
                    {
                        content.Add(new StringContent(string.Empty));
                    }
                    Logger.Debug("Output parameters set for job " + jobId);
                    Logger.Debug("Executing job with id " + jobId);
                    // The job runs with the assembled form as its input, and the outputValues
                    // entry of its result is later read as a JObject holding the non-table
                    // results.
                    var jobResult = _innerModel.ExecuteJob(jobId, content);
                    Logger.Debug("Getting output values for job " + jobId);
                    var outputValues = jobResult.GetValue("outputValues");
                    Logger.Debug("End getting result for job " + jobId);
                    Logger.Debug("Getting result files and/or data for job " + jobId);
                    // The provider's exported factory turns each non-table JSON value into a row
                    // reader.
                    var resultReaderFactory = Context.ApplicationContext.Context.GetProviderExportedValue<ResultRowReaderFactory>(ProviderName);
                    foreach (OutputParameter outputParam in invocation.DataFunctionDefinition.OutputParameters)
                    {
                        // Table outputs are fetched from the server by parameter name and job id,
                        // opened as an SBDF file data source, and the query result becomes the
                        // output.
                        if (outputParam.ParameterType == ParameterType.Table)
                        {
                            Spotfire.Dxp.Data.DataSource outputDataSource = new Spotfire.Dxp.Data.Import.SbdfFileDataSource(_innerModel.DownloadResource(outputParam.Name, jobId));
    
                            var conn = outputDataSource.Connect(currentApp, DataSourcePromptMode.ChooseSettings);
                            invocation.SetOutput(outputParam.Name, conn.ExecuteQuery2());
                        }
                        else
                        {
                            // When outputValues is not a JSON object, or the factory returns null,
                            // the output is left unset.
                            var jobOutputValues = outputValues as Newtonsoft.Json.Linq.JObject;
                            if (jobOutputValues != null)
                            {
                                var nodeOutputValue = jobOutputValues.GetValue(outputParam.Name);
                                var resultDataRowReader = resultReaderFactory.CreateReader(outputParam.Name, nodeOutputValue);
                                if (resultDataRowReader != null)
                                {
                                    invocation.SetOutput(outputParam.Name, resultDataRowReader);
                                }
                            }

                        }
                    }
                    // The message says results were loaded when the definition has outputs, and
                    // otherwise that the function succeeded.
                    var messageText = invocation.DataFunctionDefinition.OutputParameters.Count > 0 ? ("Loaded result data from Data Function " + invocation.DataFunctionDefinition.FunctionName) : ("Data Function " + invocation.DataFunctionDefinition.FunctionName + " successful");
                    Context.ApplicationContext.Context.NotifyInfo("Seltezo Knime Data Function", messageText, string.Empty);
                    Logger.Debug("End getting result files and/or data for job " + jobId);
                }
                catch (Exception ex)
                {
                    // Errors are logged and shown as a notification, then rethrown so the caller
                    // still sees the failure after the finally block runs.
                    var messageText = "Error while executing Knime Data Function.";
                    Logger.Error(messageText, ex);
                    Context.ApplicationContext.Context.NotifyError("Seltezo Knime Data Function", messageText, ex.ToString());
                    throw;
                }
                finally
                {
                    // Cleanup errors are only logged, so they cannot replace an exception already
                    // propagating from the try block.
                    try
                    {
                        // Both the .tmp placeholder and its .sbdf sibling are checked, because
                        // either may be missing.
                        foreach (var file in tempFiles)
                        {
                            if (File.Exists(file))
                            {
                                File.Delete(file);
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(jobId))
                        {
                            // The server job is deleted after results are read, whether execution
                            // succeeded or failed.
                            _innerModel.DeleteJob(jobId);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error("Error while ending execution of Seltezo Knime Data function.", e);
                    }
                }
            }
            // Outputs were delivered through SetOutput, so the successful path yields nothing.
            yield break;
        }

        /// <summary>
        /// Login to the Knime server
        /// </summary>
        /// <returns></returns>
        public bool Login()
        {
            Logger.Debug("Trying to login");
            // This is set only inside the application-thread delegate and stays false when
            // Validate fails or any step throws.
            var loginOk = false;
            // Both delegates capture the notifier so the outer catch can reuse one already
            // resolved; it stays null if the failure came earlier, and then no notification is
            // shown.
            Spotfire.Dxp.Framework.ApplicationModel.NotificationService notifier = null;
            Spotfire.Dxp.Framework.ApplicationModel.ApplicationThread applicationThread = null;
            try
            {
                applicationThread = Context.ApplicationContext.Context.GetService<Spotfire.Dxp.Framework.ApplicationModel.ApplicationThread>();
                // Preference reads, model updates and the model's Login all run on the application
                // thread.
                applicationThread.Invoke(() =>
                {
                    try
                    {
                        notifier = Context.ApplicationContext.Context.GetService<Spotfire.Dxp.Framework.ApplicationModel.NotificationService>();
                        var pref = Context.ApplicationContext.Context.GetProviderPreference<KnimeProviderPreferences>("knime");
                        // Before logging in, the model receives the server address, username,
                        // stored encrypted password and save-credentials flag.
                        _innerModel.ServerUrl = pref.BaseUrlServer;
                        _innerModel.Username = pref.Username;
                        _innerModel.EncryptedPassword = pref.Password;
                        _innerModel.SaveCredentials = pref.SaveCredentials;
                        _innerModel.Login();
                        // The password is masked in this log line.
                        Logger.Debug("Login with " + _innerModel.Username + ":***@" + _innerModel.ServerUrl);
                        // The result of Validate, not of Login, decides success.
                        loginOk = _innerModel.Validate();
                        // The username and encrypted password are written back to the preferences
                        // only on success, so a rejected attempt leaves them unchanged.
                        if (loginOk)
                        {
                            pref.Username = _innerModel.Username;
                            pref.Password = _innerModel.EncryptedPassword;
                        }

                    }
                    catch (System.Exception e)
                    {
                        Logger.Error("error during login", e);
                        // The null-conditional call skips the notification when the exception
                        // occurred before the notifier was resolved.
                        notifier?.AddErrorNotification("Error on Knime Login", "An error occured during login to knime", e.ToString());
                    }
                    
                }
                );
            }
            catch (Exception exception)
            {
                // Reached when resolving the application thread or invoking on it fails; a
                // notification is attempted back on that thread only if both the thread and the
                // notifier exist.
                Logger.Error("An error when invoking login in ApplicationThread", exception);
                try
                {
                    applicationThread?.Invoke(() =>
                    {
                        notifier?.AddErrorNotification("Error on Knime Login", "An error occured during login to knime", exception.ToString());
                    }
                    );
                }
                catch (Exception e)
                {
                    Logger.Error("Error while invoking notifier for error on app thread", e);
                }

            }
            return loginOk;
        }
    }
}
