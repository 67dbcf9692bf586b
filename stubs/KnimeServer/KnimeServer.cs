// Stand-in for the workflow server: a small HTTP server on 127.0.0.1 that serves the REST calls
// KnimeClient makes and no others. It runs no workflow engine: a workflow is one JSON file that
// declares its description, inputs and outputs (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Knime.Server.Stub
{
    /// <summary>
    /// Serves the workflows of a folder: a sub-folder is a workflow group, a "*.json" file a workflow.
    /// </summary>
    public class KnimeServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _workflowFolder;
        private readonly string _authorization;
        private readonly Dictionary<string, Job> _jobs = new Dictionary<string, Job>();
        private int _lastJobId;

        public KnimeServer(int p_port, string p_workflowFolder, string p_username, string p_password)
        {
            Url = "http://127.0.0.1:" + p_port;
            _workflowFolder = Path.GetFullPath(p_workflowFolder);
            _authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(p_username + ":" + p_password));
            _listener.Prefixes.Add(Url + "/");
        }

        public string Url { get; }

        /// <summary>
        /// The jobs created and not deleted yet.
        /// </summary>
        public int JobCount => _jobs.Count;

        public static void Main(string[] p_args)
        {
            if (p_args.Length != 4)
            {
                Console.Error.WriteLine("usage: KnimeServer.exe <port> <workflow folder> <user> <password>");
                Environment.Exit(2);
            }
            using (var server = new KnimeServer(int.Parse(p_args[0]), p_args[1], p_args[2], p_args[3]))
            {
                server.Start();
                Console.WriteLine("Workflow server stand-in listening on " + server.Url + ", serving " + p_args[1]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(p_state => Serve(context));
            }
        }

        private void Serve(HttpListenerContext p_context)
        {
            var response = p_context.Response;
            try
            {
                Answer answer = p_context.Request.Headers["Authorization"] == _authorization
                    ? Route(p_context.Request)
                    : new Answer(401, "Unauthorized");
                response.StatusCode = answer.Status;
                response.ContentType = answer.ContentType;
                response.OutputStream.Write(answer.Body, 0, answer.Body.Length);
            }
            catch (Exception e)
            {
                response.StatusCode = 500;
                byte[] body = Encoding.UTF8.GetBytes(e.Message);
                response.OutputStream.Write(body, 0, body.Length);
            }
            response.Close();
        }

        private Answer Route(HttpListenerRequest p_request)
        {
            // Repeated slashes count as one: the client sends "repository//Group/flow".
            string path = Regex.Replace(Uri.UnescapeDataString(p_request.Url.AbsolutePath), "/+", "/");
            string method = p_request.HttpMethod;
            if (path.TrimEnd('/') == "/rest/v4/auth/session")
            {
                return new Answer(method == "DELETE" ? 204 : 200, string.Empty);
            }
            if (path.StartsWith("/rest/v4/repository"))
            {
                string itemPath = "/" + path.Substring("/rest/v4/repository".Length).Trim('/');
                if (method == "GET" && itemPath.EndsWith(":openapi"))
                {
                    return OpenApi(itemPath.Substring(0, itemPath.Length - ":openapi".Length));
                }
                if (method == "POST" && itemPath.EndsWith(":jobs"))
                {
                    return CreateJob(itemPath.Substring(0, itemPath.Length - ":jobs".Length));
                }
                if (method == "GET")
                {
                    return Repository(itemPath);
                }
            }
            Match jobMatch = Regex.Match(path, "^/rest/v4/jobs/(?<id>[^/]+)(/output-resources/(?<resource>.+))?$");
            Job job;
            if (!jobMatch.Success || !_jobs.TryGetValue(jobMatch.Groups["id"].Value, out job))
            {
                return new Answer(404, "Not found: " + method + " " + path);
            }
            if (jobMatch.Groups["resource"].Success)
            {
                byte[] resource;
                return job.Resources.TryGetValue(jobMatch.Groups["resource"].Value, out resource)
                    ? new Answer(200, resource, "application/octet-stream")
                    : new Answer(404, "No output resource " + jobMatch.Groups["resource"].Value);
            }
            switch (method)
            {
                case "GET":
                    return new Answer(200, job.ToJson());
                case "DELETE":
                    lock (_jobs)
                    {
                        _jobs.Remove(job.Id);
                    }
                    return new Answer(204, string.Empty);
                case "POST":
                    Execute(job, p_request);
                    return new Answer(202, job.ToJson());
            }
            return new Answer(405, method);
        }

        #region Repository

        private Answer Repository(string p_itemPath)
        {
            string folder = LocalPath(p_itemPath);
            if (Directory.Exists(folder))
            {
                JObject group = Item(p_itemPath, true);
                var children = new JArray();
                foreach (string subFolder in Directory.GetDirectories(folder).OrderBy(p_name => p_name))
                {
                    children.Add(Item(ChildPath(p_itemPath, Path.GetFileName(subFolder)), true));
                }
                foreach (string workflowFile in Directory.GetFiles(folder, "*.json").OrderBy(p_name => p_name))
                {
                    children.Add(Item(ChildPath(p_itemPath, Path.GetFileNameWithoutExtension(workflowFile)), false));
                }
                group["children"] = children;
                return new Answer(200, group.ToString());
            }
            return File.Exists(folder + ".json")
                ? new Answer(200, Item(p_itemPath, false).ToString())
                : new Answer(404, "No repository item " + p_itemPath);
        }

        private static string ChildPath(string p_parent, string p_name)
        {
            return p_parent.TrimEnd('/') + "/" + p_name;
        }

        private static JObject Item(string p_path, bool p_isGroup)
        {
            return new JObject { ["path"] = p_path, ["type"] = p_isGroup ? "WorkflowGroup" : "Workflow" };
        }

        private string LocalPath(string p_itemPath)
        {
            return Path.Combine(_workflowFolder, p_itemPath.Trim('/'));
        }

        /// <summary>
        /// Reads the workflow file at a repository path, or null when there is none.
        /// </summary>
        private JObject Workflow(string p_itemPath)
        {
            string file = LocalPath(p_itemPath) + ".json";
            return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : null;
        }

        private Answer OpenApi(string p_itemPath)
        {
            JObject workflow = Workflow(p_itemPath);
            if (workflow == null)
            {
                return new Answer(404, "No workflow " + p_itemPath);
            }
            var openApi = new JObject
            {
                ["info"] = new JObject { ["description"] = workflow["description"] ?? string.Empty },
                ["components"] = new JObject
                {
                    ["schemas"] = new JObject
                    {
                        ["InputParameters"] = new JObject { ["properties"] = workflow["inputParameters"] ?? new JObject() }
                    }
                }
            };
            return new Answer(200, openApi.ToString());
        }

        #endregion Repository

        #region Jobs

        private Answer CreateJob(string p_itemPath)
        {
            JObject workflow = Workflow(p_itemPath);
            if (workflow == null)
            {
                return new Answer(404, "No workflow " + p_itemPath);
            }
            var job = new Job
            {
                Id = "job-" + Interlocked.Increment(ref _lastJobId),
                Workflow = workflow,
                OutputValues = (JObject)(workflow["outputValues"] ?? new JObject()).DeepClone()
            };
            lock (_jobs)
            {
                _jobs[job.Id] = job;
            }
            return new Answer(201, job.ToJson());
        }

        /// <summary>
        /// Each declared output value takes the posted part of the same name, where one was posted,
        /// and every posted part is served back as an output resource. A workflow that declares
        /// "failure" node messages fails with them.
        /// </summary>
        private static void Execute(Job p_job, HttpListenerRequest p_request)
        {
            var body = new StreamContent(p_request.InputStream);
            body.Headers.TryAddWithoutValidation("Content-Type", p_request.ContentType);
            foreach (HttpContent part in body.ReadAsMultipartAsync().Result.Contents)
            {
                string name = part.Headers.ContentDisposition?.Name?.Trim('"');
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }
                byte[] data = part.ReadAsByteArrayAsync().Result;
                p_job.Resources[name] = data;
                if (p_job.OutputValues.Property(name) != null)
                {
                    p_job.OutputValues[name] = ParseValue(Encoding.UTF8.GetString(data));
                }
            }
            JToken failure = p_job.Workflow["failure"];
            // The stub sets the final state before the POST is answered, so a job never reports
            // EXECUTING, the state the real server shows while a job is still running.
            p_job.State = failure != null ? "EXECUTION_FAILED" : "EXECUTION_FINISHED";
            p_job.NodeMessages = failure;
        }

        private static JToken ParseValue(string p_text)
        {
            try
            {
                return JToken.Parse(p_text);
            }
            catch (Exception)
            {
                return p_text;
            }
        }

        private class Job
        {
            public string Id;
            public JObject Workflow;
            public JObject OutputValues;
            public string State = "IDLE";
            public JToken NodeMessages;
            public readonly Dictionary<string, byte[]> Resources = new Dictionary<string, byte[]>();

            public string ToJson()
            {
                var json = new JObject
                {
                    ["id"] = Id,
                    ["state"] = State,
                    ["inputResources"] = Workflow["inputResources"] ?? new JObject(),
                    ["outputValues"] = OutputValues
                };
                if (NodeMessages != null)
                {
                    json["nodeMessages"] = NodeMessages;
                }
                return json.ToString();
            }
        }

        #endregion Jobs

        private class Answer
        {
            public Answer(int p_status, string p_body) : this(p_status, Encoding.UTF8.GetBytes(p_body), "application/json")
            {
            }

            public Answer(int p_status, byte[] p_body, string p_contentType)
            {
                Status = p_status;
                Body = p_body;
                ContentType = p_contentType;
            }

            public int Status { get; }
            public byte[] Body { get; }
            public string ContentType { get; }
        }
    }
}
