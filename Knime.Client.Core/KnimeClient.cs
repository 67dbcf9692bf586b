/*
 * Wraps a workflow server's REST API in blocking calls that share one HttpClient and its cookie
 * container. Login sends Basic credentials to the session endpoint and, on success, copies that
 * Authorization header into the client defaults, so later requests carry it along with the session
 * cookie. Validate logs in lazily, and the workflow listing, job creation and job execution calls
 * run only when it passes. CreateJob, ExecuteJob and DeleteJob form the job life cycle: create,
 * post parameters, poll the state until it ends, then delete. The input and output parameter
 * readers create a throwaway job, read its fields and delete it again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Knime.Client.Core
{
    /// <summary>
    /// This class provide the minimum methods to execute a knime server job.
    /// Useful links :
    /// <see href="https://docs.knime.com/2018-09/rest_api_guide/index.html" />
    /// <see href="https://docs.knime.com/server_repository_api/" />
    /// </summary>
    public class KnimeClient
    {
        /// <summary>
        /// Static, so one logger is shared by every instance.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(typeof(KnimeClient));

        /// <summary>
        /// Replaced by CreateHttpClient on each login and logout, which drops its default
        /// Authorization header and its cookies together.
        /// </summary>
        private HttpClient _client = null;
        /// <summary>
        /// Holds the session cookies for the current client. Logout expires them before the client
        /// is replaced.
        /// </summary>
        private CookieContainer _cookieContainer;

        public string ServerUrl { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Only Login and Logout change this. Validate reads it to skip a second login, so it stays
        /// true when a later request fails.
        /// </summary>
        public bool IsAuthenticated { get; private set; }

        #region Login/Logout/Init
        /// <summary>
        /// Throws ArgumentException before any request when either credential is null or blank. The
        /// header value is the Base64 of the UTF-8 text "user:password", so "a" and "b" give "Basic
        /// YTpi".
        /// </summary>
        private void AddAuthenticationHeader(HttpRequestMessage request)
        {
            if (string.IsNullOrWhiteSpace(Username)) throw new ArgumentException("Username is empty.");
            if (string.IsNullOrWhiteSpace(Password)) throw new ArgumentException("Password is empty");

            request.Headers.Authorization = new AuthenticationHeaderValue(
                "Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes($"{Username}:{Password}"))
            );
        }

        /// <summary>
        /// A fresh CookieContainer is created each time, so no session cookie survives a call. JSON
        /// is the default Accept type, which DeleteJob extends per request.
        /// </summary>
        private void CreateHttpClient()
        {
            _cookieContainer = new CookieContainer();
            HttpClientHandler handler = new HttpClientHandler
            {
                CookieContainer = _cookieContainer,
                UseCookies = true,
                PreAuthenticate = true
            };


            _client = new HttpClient(handler);
            _client.DefaultRequestHeaders.Accept.Add(
                new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Credentials and ServerUrl must be set through the properties before Validate can
        /// succeed.
        /// </summary>
        public KnimeClient()
        {
            CreateHttpClient();
        }

        /// <summary>
        /// Only stores the values; no request is sent until Validate or Login runs.
        /// </summary>
        public KnimeClient(string serverUrl, string username, string password)
        {
            ServerUrl = serverUrl;
            Username = username;
            Password = password;
            CreateHttpClient();
        }

        /// <summary>
        /// <see href="https://docs.knime.com/2018-09/rest_api_guide/index.html#/paths/~1rest~1v4~1auth~1session/post" />
        /// </summary>
        public void Login()
        {
            //Re-create client to remove cookies
            CreateHttpClient();
            // Attempt counter; the loop below makes at most two attempts.
            int i = 0;
            Exception exception = null;

            //2 try in case of authentication refresh
            while (i < 2)
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, new Uri($"{ServerUrl}/rest/v4/auth/session"));
                AddAuthenticationHeader(request);
                var task = _client.SendAsync(request);
                // Waits at most five seconds. A transport failure makes Wait throw an
                // AggregateException, which leaves Login at once without a second attempt.
                if (task.Wait(5000) && task.Result.IsSuccessStatusCode)
                {
                    exception = null;
                    // Copying the header into the defaults lets later requests authenticate
                    // without calling AddAuthenticationHeader themselves.
                    _client.DefaultRequestHeaders.Authorization = request.Headers.Authorization;
                    IsAuthenticated = true;
                    return;
                }

                // A completed task here means the server answered with a non-success status, and
                // its body goes into the message. Otherwise the five-second wait ran out.
                if (task.IsCompleted)
                {
                    IsAuthenticated = false;
                    Task<string> content = task.Result.Content.ReadAsStringAsync();
                    content.Wait();
                    exception = new AuthenticationException($"Wrong Credentials : Error {task.Result.StatusCode} with content \"{content.Result}\"");
                }
                else
                {
                    exception = new AuthenticationException("Unknown authentication exception");
                }
                i++;
            }
            // Throws the exception from the last failed attempt, after both attempts have failed.
            if (exception != null) throw exception;
        }

        /// <summary>
        /// <see href="https://docs.knime.com/2018-09/rest_api_guide/index.html#/paths/~1rest~1v4~1auth~1session/delete" />
        /// </summary>
        public void Logout()
        {
            // The cookies are looked up for this exact URI, including the trailing slash.
            Uri uriServer = new Uri($"{ServerUrl}/rest/v4/auth/session/");

            //Delete JsessionId cookie
            foreach (Cookie cookie in _cookieContainer.GetCookies(uriServer))
            {
                // Expiring the cookies keeps them off the DELETE sent below.
                cookie.Expired = true;
            }

            //Call delete session session end point
            _client.DeleteAsync(uriServer).Wait(5000);
            // Cancels the DELETE if it is still running, then disposes the client.
            _client.CancelPendingRequests();
            _client.Dispose();
            _client = null;

            //Recreate http client
            CreateHttpClient();
            // Cleared even when the server call failed. The next Validate will therefore log in
            // again.
            IsAuthenticated = false;
        }

        /// <summary>
        /// Try to log in the client then return if the client is validated or not
        /// <see cref="Login"/>
        /// </summary>
        /// <returns></returns>
        public bool Validate()
        {
            // All three of Username, Password and ServerUrl must be non-blank. Otherwise the
            // result is false and no request is sent.
            bool validate = !string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(Password) && !string.IsNullOrWhiteSpace(ServerUrl);

            // Attempt login only if the model is correctly loaded from the form in the ui.
            if (validate && !IsAuthenticated)
            {
                // Login
                try
                {
                    // Only the user name and the server URL are written to the log.
                    Logger.Debug("Trying to login to knime with " + Username + "@" + ServerUrl);
                    Login();
                }
                catch (Exception e)
                {
                    // Login failures are logged and swallowed, so Validate reports them as false
                    // instead of throwing.
                    Logger.Error("Login failed", e);
                }
            }

            // Login could have failed, so test the current result
            return validate && IsAuthenticated;
        }
        #endregion
        #region GetWorkflow
        /// <summary>
        /// Get workflow children in the given workflow path.
        /// <see href="https://docs.knime.com/2018-09/rest_api_guide/index.html#/paths/~1rest~1v4~1repository~1{namepath}/get" />
        /// </summary>
        public JObject GetWorkflows(string workflowPath=null)
        {
            // Returns null when validation fails or the server answers with a non-success status.
            if (Validate())
            {
                string urlWorkflows = $"{ServerUrl}/rest/v4/repository/";
                // A null or empty path lists the repository root, which is the bare
                // "/rest/v4/repository/" URL.
                if(!string.IsNullOrEmpty(workflowPath))
                    urlWorkflows += workflowPath;
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, new Uri(urlWorkflows));

                var task = _client.SendAsync(request);
                // A transport failure makes Wait throw an AggregateException to the caller.
                task.Wait();

                if (task.IsCompleted && task.Result.IsSuccessStatusCode)
                {
                    Task<string> content = task.Result.Content.ReadAsStringAsync();
                    content.Wait();
                    return JsonConvert.DeserializeObject<JObject>(content.Result);
                }
            }
            return null;
        }

        /// <summary>
        /// Get Workflow metadata : Inputs ouputs resources...
        /// <see href="https://docs.knime.com/2018-09/rest_api_guide/index.html#/paths/~1rest~1v4~1repository~1{namepath}:openapi/get" />
        /// </summary>
        /// <param name="workflowPath">Path of the workflow to retrieve metadata.</param>
        public JObject GetWorkflowMetadata(string workflowPath)
        {
            // No Validate call happens here. The request carries its own Basic header, so it does
            // not need a prior Login, but blank credentials throw ArgumentException.
            string url = $"{ServerUrl}/rest/v4/repository/{workflowPath}:openapi";
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, new Uri(url));
            AddAuthenticationHeader(request);

            var task = _client.SendAsync(request);
            task.Wait();

            if (task.IsCompleted && task.Result.IsSuccessStatusCode)
            {
                Task<string> content = task.Result.Content.ReadAsStringAsync();
                content.Wait();
                return JsonConvert.DeserializeObject<JObject>(content.Result);
            }
            return null;
        }

        /// <summary>
        /// Get formatted workflow description from the Knime Workflow Metadata.
        /// Format is the following : description - "TAGS:" - tags
        /// </summary>
        /// <param name="workflowPath">Path of the workflow to retrieve tags.</param>
        /// <returns></returns>
        public string GetWorkflowDescription(string workflowPath)
        {
            JObject metadata = GetWorkflowMetadata(workflowPath);
            string workflowDescription = string.Empty;
            if (metadata != null)
            {
                // The description is read only when it is a JSON string. Any other type leaves the
                // result empty.
                var description = metadata.SelectToken("$.info.description");
                if (description != null && description.Type == JTokenType.String)
                {
                    // Singleline lets "." span newlines. The greedy description group splits at
                    // the last "TAGS:" that has at least one character after it. For "Sales\nTAGS:
                    // csv" this gives "Sales\n" as the description and " csv" as the tags. Neither
                    // part is trimmed.
                    Regex regex = new Regex("^(?<description>.*)TAGS:(?<tags>.+)", RegexOptions.Singleline);
                    Match match = regex.Match(description.ToString());

                    // When the text has no usable "TAGS:" marker, the whole description is
                    // returned unchanged.
                    workflowDescription = match.Success && match.Groups["description"].Success
                        ? match.Groups["description"].Value
                        : description.ToString();
                }
            }
            return workflowDescription;
        }

        /// <summary>
        /// Get formatted workflow tags from the Knime Workflow Metadata.
        /// Format is the following : description - "TAGS:" - tags
        /// </summary>
        /// <param name="workflowPath">Path of the workflow to retrieve tags.</param>
        /// <returns></returns>
        public string GetWorkflowTags(string workflowPath)
        {
            // Fetches the metadata again, separately from GetWorkflowDescription.
            JObject metadata = GetWorkflowMetadata(workflowPath);
            string workflowTags = string.Empty;
            if (metadata != null)
            {
                var description = metadata.SelectToken("$.info.description");
                if (description != null && description.Type == JTokenType.String)
                {
                    // Uses the same pattern as GetWorkflowDescription, so both methods split the
                    // text at the same point.
                    Regex regex = new Regex("^(?<description>.*)TAGS:(?<tags>.+)", RegexOptions.Singleline);
                    Match match = regex.Match(description.ToString());

                    // Without a match the tags are empty rather than the full text.
                    workflowTags = match.Success && match.Groups["tags"].Success
                        ? match.Groups["tags"].Value
                        : string.Empty;
                }
            }
            return workflowTags;
        }

        /// <summary>
        /// Get ouput parameter from the given workflow
        /// </summary>
        /// <param name="workflowPath">Path of the workflow to retrieve outputparameters.</param>
        /// <returns></returns>
        public IEnumerable<JProperty> GetOutputParameters(string workflowPath)
        {
            // Attempt counter for the loop, which runs at most two times. A job id left from an
            // attempt is deleted in the finally block.
            int i = 0;
            string jobId = string.Empty;
            List<JProperty> outputParameters = new List<JProperty>();
            do
            {
                try
                {
                    // CreateJob returns null when validation or creation fails. The loop then
                    // retries without any output values.
                    JObject job = CreateJob(workflowPath);
                    if (job != null)
                    {
                        // The id is kept before reading outputs, so the finally block can delete
                        // the job even if reading throws.
                        jobId = job.GetValue("id").ToString();
                        var outputValues = job.SelectToken("outputValues");
                        if (outputValues != null)
                        {
                            foreach (JToken output in outputValues.Children())
                            {
                                if (output.Type == JTokenType.Property)
                                {
                                    // Each child of outputValues is kept as the full property,
                                    // with both its name and its value.
                                    outputParameters.Add(output.Value<JProperty>());
                                }
                            }
                            // The loop ends early only when the job had an outputValues node. A
                            // job without one leads to a second attempt.
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Error($"Error while trying to get output parameters for {workflowPath}. Nb Try : {i+1} ", e);
                }
                finally
                {
                    // Counts the attempt and deletes that attempt's job, whether it succeeded or
                    // threw. Clearing the id stops the next attempt from deleting it twice.
                    i++;
                    if (!string.IsNullOrWhiteSpace(jobId))
                    {
                        DeleteJob(jobId);
                        jobId = string.Empty;
                    }
                }
            } while (i < 2);
            
            // Returns an empty list when both attempts fail.
            return outputParameters;
        }

        /// <summary>
        /// Get Input parameters from the given workflow
        /// Input parameters are formatted as the following schema : title_id(type)
        /// All the parameters are of type string excepted input files (mime type is sent by knime)
        /// for example :  CSV (text/csv)
        /// </summary>
        /// <param name="workflowPath">Path of the workflow to retrieve input parameters.</param>
        public IEnumerable<JProperty> GetInputParameters(string workflowPath)
        {
            // Input parameters come from two sources in this order: the properties of the
            // InputParameters schema in the workflow's OpenAPI description, then the job's
            // inputResources.
            List<JProperty> inputParameters = new List<JProperty>();
            string openapiGetWorkflowUrl = $"{ServerUrl}/rest/v4/repository/{workflowPath}:openapi";
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, new Uri(openapiGetWorkflowUrl));
            // Like GetWorkflowMetadata, this request carries its own Basic header instead of
            // relying on a session.
            AddAuthenticationHeader(request);

            var task = _client.SendAsync(request);
            task.Wait();

            if (task.IsCompleted && task.Result.IsSuccessStatusCode)
            {
                Task<string> content = task.Result.Content.ReadAsStringAsync();
                content.Wait();
                JObject parameters = JsonConvert.DeserializeObject<JObject>(content.Result);
                if (parameters != null)
                {
                    // A missing schema node adds nothing, and the job lookup below still runs.
                    var inputParametersNode = parameters.SelectToken("components.schemas.InputParameters.properties");
                    if (inputParametersNode != null)
                    {
                        foreach (JToken input in inputParametersNode.Children())
                        {
                            if (input.Type == JTokenType.Property)
                            {
                                inputParameters.Add(input.Value<JProperty>());
                            }
                        }

                    }
                }
            }

            // Holds the id of the temporary job, so the finally block can delete it.
            string jobId = string.Empty;
            try
            {
                // Create a job to get resource input configurable from the pool.
                JObject job = CreateJob(workflowPath);
                if (job != null)
                {
                    jobId = job.GetValue("id").ToString();
                    var resourceInputs = job.SelectToken("inputResources");
                    if (resourceInputs != null)
                    {
                        foreach (JToken resourceInput in resourceInputs.Children())
                        {
                            if (resourceInput.Type == JTokenType.Property)
                            {
                                inputParameters.Add(resourceInput.Value<JProperty>());
                            }

                        }
                    }
                }
                else
                {
                    // CreateJob has already logged the reason; a null job leaves only the schema
                    // parameters in the list.
                    Logger.Warn("No job created.No input resources. Check credentials");
                }
            }
            catch (Exception e)
            {
                Logger.Error("Error while getting input resources for " + workflowPath, e);
            }
            finally
            {
                // The job is deleted only when one was created. DeleteJob logs its own errors, so
                // this never masks the result.
                if (!string.IsNullOrWhiteSpace(jobId))
                    DeleteJob(jobId);
            }
            return inputParameters;
        }
        #endregion

        #region Execute Job
        /// <summary>
        /// Create a new job for the given workflow.
        /// A job is attached to a particular session user, so you need to send the same cookies than the authentification.
        /// See : https://docs.knime.com/2018-09/rest_api_guide/index.html#/paths/~1rest~1v4~1repository~1{namepath}:jobs/post
        /// </summary>
        /// <param name="workflowPath">Path of the workflow.</param>
        /// <returns>A job</returns>
        public JObject CreateJob(string workflowPath)
        {
            // Validate ensures the default Authorization header and session cookies from Login are
            // in place. The job belongs to that session.
            if (Validate())
            {
                string createJobUrl = $"{ServerUrl}/rest/v4/repository/{workflowPath}:jobs";
                // The POST carries an empty JSON body, and the server creates the job with default
                // inputs.
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, new Uri(createJobUrl))
                {
                    Content = new StringContent(string.Empty, Encoding.UTF8, "application/json")
                };
                var task = _client.SendAsync(request);
                task.Wait();

                if (task.IsCompleted && task.Result.IsSuccessStatusCode)
                {
                    Task<string> content = task.Result.Content.ReadAsStringAsync();
                    content.Wait();
                    return JsonConvert.DeserializeObject<JObject>(content.Result);
                }

                // A completed task means a non-success status, and the response body is logged as
                // the reason.
                if (task.IsCompleted)
                {
                    Task<string> reason = task.Result.Content.ReadAsStringAsync();
                    reason.Wait();
                    string errorMessage = reason.Result;
                    Logger.Error($"Error during Creation of job: {errorMessage}", task.Exception);
                }
                else
                {
                    Logger.Error("Error during Creation of job", task.Exception);
                }
            }
            // Reached both when validation fails and after either failure branch above, so every
            // failure returns null.
            Logger.Error("Current Model is not valid. Check authentication And/Or call your IT support.");
            return null;
        }

        /// <summary>
        /// Delete a job.
        /// This is useful to avoid job leak on the server.
        /// See : https://docs.knime.com/2018-09/rest_api_guide/index.html#/paths/~1rest~1v4~1jobs~1{jobid}/delete
        /// </summary>
        /// <param name="jobId">Job id</param>
        public void DeleteJob(string jobId)
        {
            // Every error is logged and swallowed, which lets callers use this in finally blocks
            // without it throwing.
            try
            {
                string deleteJobUrl = $"{ServerUrl}/rest/v4/jobs/{jobId}";
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Delete, new Uri(deleteJobUrl));
                // Adds text/plain to the client's default JSON Accept type for this request only.
                request.Headers.Add("Accept", "text/plain");
                _client.SendAsync(request).Wait();
            }
            catch (Exception e)
            {
                Logger.Error($"Error while deleting job {jobId}", e);
            }
        }

        /// <summary>
        /// Execute job id. As a job is attached to a particular session user, you need to send the same cookies than the authentification.
        /// See : https://docs.knime.com/2018-09/rest_api_guide/index.html#/paths/~1rest~1v4~1jobs~1{jobid}/post
        /// </summary>
        /// <param name="jobId">The job id</param>
        /// <param name="workflowParameters">The workflow parameters in the MultipartFormDataContent format. Should be previously created from the job infos</param>
        /// <param name="timeoutInSeconds">Indicate the waiting time of completion of the job</param>
        /// <returns></returns>
        public JObject ExecuteJob(string jobId, MultipartFormDataContent workflowParameters, int timeoutInSeconds = 600)
        {
            if (Validate())
            {
                // The server-side timeout is sent in milliseconds with ten seconds of margin: the
                // default 600 seconds gives (600+10)*1000 = 610000.
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, new Uri($"{ServerUrl}/rest/v4/jobs/{jobId}?async=true&timeout={(timeoutInSeconds+10)*1000}"))
                {
                    Content = workflowParameters
                };
                var task = _client.SendAsync(request);
                task.Wait();
                
                // Pauses two seconds before the first status poll.
                Thread.Sleep(2000);
                if (task.IsCompleted && task.Result.IsSuccessStatusCode)
                {
                    bool jobExecutionFinished = false;
                    JObject job = null;
                    Stopwatch stopwatch = Stopwatch.StartNew();
                    // Polls every two seconds. A blank state, EXECUTING or any state missing from
                    // the switch keeps the loop going.
                    while (!jobExecutionFinished)
                    {
                        var jobStatusTask = _client.GetAsync(new Uri($"{ServerUrl}/rest/v4/jobs/{jobId}"));
                        jobStatusTask.Wait();
                        Exception executionError = null;
                        if (jobStatusTask.IsCompleted && jobStatusTask.Result.IsSuccessStatusCode)
                        {
                            Task<string> content = jobStatusTask.Result.Content.ReadAsStringAsync();
                            content.Wait();
                            try
                            {
                                job = JsonConvert.DeserializeObject<JObject>(content.Result);
                                // A response without a "state" field throws here. The catch below
                                // logs it and polling continues.
                                string state = job.GetValue("state").Value<string>();
                                StringBuilder errorMessage = new StringBuilder();
                                if(!string.IsNullOrWhiteSpace(state) && state != "EXECUTING")
                                {
                                    //Code from : https://docs.knime.com/server_repository_api/
                                    switch (state)
                                    {
                                        //Job errors
                                        case "LOAD_ERROR":
                                            // Each error state marks the job finished and starts
                                            // the message that the node messages are appended to
                                            // below.
                                            jobExecutionFinished = true;
                                            errorMessage.AppendLine($"Job with id {jobId} was not loaded correctly by Knime Server.");
                                            break;
                                        case "EXECUTION_CANCELLED":
                                            jobExecutionFinished = true;
                                            errorMessage.AppendLine($"Job with id {jobId} has been cancelled.");
                                            break;
                                        case "DISCARDED":
                                            jobExecutionFinished = true;
                                            errorMessage.AppendLine($"Job with id {jobId} has been discarded.");
                                            break;
                                        case "EXECUTION_FAILED":
                                        case "EXECUTION_FAILED_WITH_CONTENT":
                                            jobExecutionFinished = true;
                                            errorMessage.AppendLine($"Job with id {jobId} has failed with errors");
                                            break;
                                        case "NOT_EXECUTABLE":
                                            jobExecutionFinished = true;
                                            errorMessage.AppendLine($"Job with id {jobId} is not executable");
                                            break;
                                        case "EXECUTED":
                                        case "EXECUTION_FINISHED":
                                            // The two success states end polling without any
                                            // message, so the method returns the last job JSON.
                                            jobExecutionFinished = true;
                                            break;
                                    }

                                }
                                //If an error occured, we try to concat warning and error messages.
                                if (errorMessage.Length>0 && jobExecutionFinished)
                                {
                                    // Node messages are appended only for error states. Each gives
                                    // its node, its message level and its message text.
                                    if(job.TryGetValue("nodeMessages", out var nodeMessages))
                                    {
                                        foreach (JToken nodeMessage in nodeMessages)
                                        {
                                            // Entries that are not JSON objects are skipped.
                                            var nodeMessageObject = nodeMessage.Value<JObject>();
                                            if (nodeMessageObject != null)
                                            {
                                                // A field that a node message lacks is left
                                                // blank.
                                                errorMessage.AppendLine("Node : " + nodeMessageObject.Value<string>("node"));
                                                errorMessage.AppendLine("\tMessageLevel : " + nodeMessageObject.Value<string>("messageType"));
                                                errorMessage.AppendLine("\tMessage : " + nodeMessageObject.Value<string>("message"));
                                            }
                                        }
                                    }
                                    // Only stored here, because throwing inside the try would be
                                    // caught and logged by the catch below.
                                    executionError = new ApplicationException(errorMessage.ToString());
                                }
                            }
                            catch (Exception e)
                            {
                                Logger.Error("Error when checking execution : ", e);
                            }
                            // Thrown outside the try, so error states reach the caller as an
                            // ApplicationException.
                            if (executionError != null) throw executionError;
                            if(jobExecutionFinished) break;
                        }
                        else if (jobStatusTask.IsCompleted)
                        {
                            Task<string> reason = jobStatusTask.Result.Content.ReadAsStringAsync();
                            reason.Wait();
                            string errorMessage = reason.Result;
                            Logger.Error($"Error during execution : {errorMessage}", task.Exception);
                        }
                        else
                        {
                            Logger.Error("Error during execution", task.Exception);
                        }
                        Thread.Sleep(2000);

                        // Checked after each sleep, using whole elapsed seconds. With
                        // timeoutInSeconds 600, the exception fires on the first check after
                        // 600000 ms.
                        if (stopwatch.ElapsedMilliseconds/1000>=timeoutInSeconds)
                        {
                            throw new TimeoutException($"Execution of the job has exceeded the expected max duration for a job : {timeoutInSeconds} seconds");
                        }
                    }
                    return job;
                }
                // The initial POST got a non-success status, and the response body becomes the
                // exception message.
                if (task.IsCompleted)
                {
                    Task<string> reason = task.Result.Content.ReadAsStringAsync();
                    reason.Wait();
                    throw new ApplicationException($"Can't execute Job with id {jobId} : {reason.Result}");
                }
                // A faulted POST task rethrows its AggregateException as it stands.
                if (task.Exception != null) throw task.Exception;
                throw new ApplicationException($"Can't execute Job with id {jobId} for unknown reason");
            }
            // Returns null instead of throwing when validation fails.
            Logger.Error($"Current {GetType().Name} is not validated, please check authentication");
            return null;
        }

        /// <summary>
        /// Download resource
        /// See : https://docs.knime.com/2018-09/rest_api_guide/index.html#/paths/~1rest~1v4~1jobs~1{jobid}~1output-resources~1{resource-uri}/get
        /// </summary>
        /// <param name="outputParameterName">The output parameter name which is the file name</param>
        /// <param name="jobId">The job to which is linked the output parameter (knime resource)</param>
        public Stream DownloadResource(string outputParameterName, string jobId)
        {
            // No Validate call happens here, so the download relies on the session and default
            // header from an earlier Login.
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, new Uri($"{ServerUrl}/rest/v4/jobs/{jobId}/output-resources/{outputParameterName}"));
            var task = _client.SendAsync(request);
            task.Wait();
            if (task.IsCompleted && task.Result.IsSuccessStatusCode)
            {
                var readAsStreamAsync = task.Result.Content.ReadAsStreamAsync();
                readAsStreamAsync.Wait();
                // Returns the response content stream, which the caller reads and disposes.
                return readAsStreamAsync.Result;
            }

            if (task.IsCompleted)
            {
                // Reads the error body synchronously before wrapping it in the exception.
                string errorMessage = task.Result.Content.ReadAsStringAsync().Result;
                throw new ApplicationException($"Error while downloading resource : {errorMessage}", task.Exception);
            }

            // Reached only when the task did not complete.
            throw new ApplicationException("Error while downloading resource", task.Exception);
        }
        #endregion

    }
}
