/*
 * Adapts a KnimeClient to the provider model used by the data function framework. Credentials
 * reach the client in two ways: ServerUrl reads and writes the client directly, while Username and
 * Password are pushed by a PropertyChanged handler. Validate checks the fields and the client and
 * logs in on demand; catalog loading, CreateJob and ExecuteJob call it before talking to the
 * server. Catalog loading turns the server's JSON workflow tree into folder and function elements.
 * Loading a function reads its description, tags and parameter schemas and maps JSON types onto
 * Spotfire parameter and data types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Net.Http;
using Seltezo.DataFunction.Context;
using Seltezo.DataFunction.Models;
using Knime.Client.Core;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Spotfire.Dxp.Data;
using Spotfire.Dxp.Data.DataFunctions;
using Spotfire.Dxp.Data.Import;

namespace Seltezo.DataFunction.Providers.Knime
{
    /// <summary>
    /// NonShared means MEF creates a new model, with its own client and login state, for each
    /// import.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("knime", typeof(BaseProviderModel))]
    public class KnimeProviderModel : BaseProviderModel
    {



        #region Static Fields and Constants

        public static readonly ILog Logger = LogManager.GetLogger(typeof(KnimeProviderModel));

        /// <summary>
        /// Provider key assigned to ProviderName and to every catalog element built in this class.
        /// </summary>
        public static readonly string KnimeProviderName = "knime";

        public static readonly string ProviderLabel = "Knime";

        #endregion Static Fields and Constants

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="KnimeProviderModel" /> class.
        /// </summary>
        [ImportingConstructor]
        public KnimeProviderModel() : base("SELTEZOKNIMEDATAFUNCTION")
        {
            // The handler is subscribed before _knimeClient is assigned, so it has to tolerate a
            // null client for any change raised before the client exists.
            PropertyChanged += KnimeProviderModel_PropertyChanged;
            ProviderName = KnimeProviderName;

            _knimeClient = new KnimeClient();
        }

        public KnimeProviderModel(string p_serverUrl, string p_username, string p_password) : this()
        {
            // Setting Username and Password also reaches the client through the handler. The
            // client receives the values directly as well.
            ServerUrl = p_serverUrl;
            Username = p_username;
            Password = p_password;
            _knimeClient.Username = Username;
            _knimeClient.Password = Password;
            _knimeClient.ServerUrl = p_serverUrl;
        }

        #endregion Constructors and Destructors

        #region Properties

        /// <summary>
        /// The client is the only place the server URL is stored. This setter raises no
        /// PropertyChanged.
        /// </summary>
        public string ServerUrl
        {
            get { return _knimeClient.ServerUrl; }
            set { _knimeClient.ServerUrl = value; }
        }

        #endregion Properties

        #region Interface Implementations

        /// <summary>
        /// Login with the model
        /// </summary>
        public override void Login()
        {
            // IsAuthenticated is copied from the client only when Login returns. If Login throws,
            // the previous value stays.
            _knimeClient.Login();
            IsAuthenticated = _knimeClient.IsAuthenticated;
        }

        public override void Logout()
        {
            _knimeClient.Logout();
            IsAuthenticated = _knimeClient.IsAuthenticated;
        }

        public override void Initialize(string p_defaultLibraryPath)
        {
            DefaultLibraryPath = p_defaultLibraryPath;
        }

        /// <summary>
        /// Validates this model
        /// </summary>
        public override bool Validate()
        {
            // The && chain short-circuits, so the client's own Validate runs only when all three
            // fields are non-blank. For example, a blank Password gives false without any client
            // call.
            var result = !string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(Password) && !string.IsNullOrWhiteSpace(ServerUrl) && _knimeClient.Validate();

            // Only a model that passed these checks but is not yet logged in tries to log in. A
            // failed login is logged and leaves IsAuthenticated false, so the method returns
            // false.
            if (result && !IsAuthenticated)
            {
                try
                {
                    Logger.Debug("Trying to login to knime with " + Username + ":***@" + ServerUrl);
                    Login();
                }
                catch (Exception e)
                {
                    Logger.Error("Login failed", e);
                }

            }

            return result && IsAuthenticated;
        }



        /// <summary>
        /// Loads the catalog from Knime provider.
        /// </summary>
        public override IList<CatalogElement> LoadCatalogFromProvider(CatalogElement p_rootElement = null)
        {
            List<CatalogElement> catalogElements = new List<CatalogElement>();

            // An invalid or unauthenticated model yields an empty list instead of an error.
            if (Validate())
            {
                // With no root element, the empty path asks the client for the top of the tree.
                // The converted root itself is dropped, and only its children are returned.
                string workflowPath = p_rootElement != null ? p_rootElement.Path : string.Empty;
                var workflowRoot = ConvertNodeToCatalogElement(_knimeClient.GetWorkflows(workflowPath));
                catalogElements.AddRange(workflowRoot.Children);
            }
            return catalogElements;
        }
        public override void LoadProviderFunction(ProviderFunctionCatalogElement p_functionElement)
        {
            // A null default library path becomes the empty string.
            p_functionElement.LibraryPath = DefaultLibraryPath ?? "";
            p_functionElement.Description = _knimeClient.GetWorkflowDescription(p_functionElement.Path);
            p_functionElement.Tags = _knimeClient.GetWorkflowTags(p_functionElement.Path);
            LoadInputParameters(p_functionElement);
            LoadOutputParameters(p_functionElement);
        }

        protected override void LoadOutputParameters(ProviderFunctionCatalogElement p_functionElement)
        {
            var outputParameters = _knimeClient.GetOutputParameters(p_functionElement.Path);
            foreach (var parameter in outputParameters)
            {
                // Output types come from the JSON token type of each parameter's value, not from a
                // schema. A Null token maps to Table, an Object to Column, and anything else, such
                // as a String, to Value.
                var parameterType = GetSpotfireParameterType(parameter.Value.Type.ToString());
                var parameterBuilder = new OutputParameterBuilder(parameter.Name, parameterType);
                parameterBuilder.Description = "Parameter " + parameter.Name + " for " + p_functionElement.Name;

                p_functionElement.AddOutputParameters(parameterBuilder.Build());
            }
        }

        protected override void LoadInputParameters(ProviderFunctionCatalogElement p_functionElement)
        {
            var inputParameters = _knimeClient.GetInputParameters(p_functionElement.Path);
            foreach (var parameter in inputParameters)
            {
                // These defaults apply to values that are not JSON objects: such a parameter
                // becomes a required Table with the generated description.
                ParameterType paramType = ParameterType.Table;
                bool isOptional = false;
                string paramDescription = "Parameter " + parameter.Name + " for " + p_functionElement.Name;
                string propertyType = string.Empty;
                JObject schema = parameter.Value as JObject;

                if (schema != null)
                {
                    // A schema object starts as a Value parameter. Its "type" can turn it into a
                    // Table ("null") or a Column ("object").
                    paramType = ParameterType.Value;
                    JToken typeToken;
                    if (schema.TryGetValue("type", out typeToken))
                    {
                        propertyType = typeToken.ToString();
                        paramType = GetSpotfireParameterType(propertyType);
                    }
                    // Without a type the parameter is never optional. Example:
                    // {"type":"integer","default":5} gives a Value parameter that is optional and
                    // allows Integer.
                    isOptional = !string.IsNullOrWhiteSpace(propertyType) && GetIsOptional(schema, propertyType);

                    JToken descriptionToken;
                    if (schema.TryGetValue("description", out descriptionToken))
                    {
                        // A blank description in the schema keeps the generated one.
                        paramDescription = string.IsNullOrWhiteSpace(descriptionToken.ToString()) ? paramDescription : descriptionToken.ToString();
                    }
                }

                var parameterBuilder = new InputParameterBuilder(parameter.Name, paramType);

                parameterBuilder.IsOptional = isOptional;
                parameterBuilder.DisplayName = parameter.Name;
                parameterBuilder.Description = paramDescription;

                // Only Value parameters get an allowed data type. GetSpotfireDataType throws for
                // types it does not know.
                if (paramType == ParameterType.Value && !string.IsNullOrWhiteSpace(propertyType))
                {
                    parameterBuilder.AllowedDataTypes.Add(GetSpotfireDataType(propertyType));
                }

                p_functionElement.AddInputParameters(parameterBuilder.Build());
            }
        }

        /// <summary>
        /// A scalar is optional when its "default" is non-blank. An object is optional when a
        /// nested "default" is found under properties.
        /// </summary>
        private bool GetIsOptional(JObject p_propertyValue, string p_propertyType)
        {
            if (p_propertyType != "object")
            {
                var defaultValueToken = p_propertyValue.GetValue("default");
                if (defaultValueToken != null)
                {
                    // The default's text decides. A default of 0 or false still counts, because
                    // its text is non-blank, while an empty string does not.
                    return !string.IsNullOrWhiteSpace(defaultValueToken.ToString());
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // The recursive descent ".." finds a default at any depth under properties, so a
                // single nested default makes the whole object optional.
                return p_propertyValue.SelectTokens("$.properties..default").Count() > 0;
            }
        }

        /// <summary>
        /// An "object" or an "array" maps to String, so a structured value travels as JSON text.
        /// </summary>
        private DataType GetSpotfireDataType(string p_propertyType)
        {
            // The comparison is case-insensitive through ToLower, so "Integer" and "integer" both
            // map to Integer.
            switch (p_propertyType.ToLower())
            {
                case "object":
                case "array":
                case "string":
                    return DataType.String;
                case "integer":
                    return DataType.Integer;
                case "number":
                    return DataType.Real;
                case "boolean":
                    return DataType.Boolean;
                default:
                    throw new NotSupportedException("Provider parameter type " + p_propertyType + " is not supported");
            }
        }
        private ParameterType GetSpotfireParameterType(string p_propertyType)
        {
            // Called with schema type names for inputs and with JTokenType names for outputs. Both
            // are lowered, so "Null" and "null" both give Table.
            switch (p_propertyType.ToLower())
            {
                case "null":
                    return ParameterType.Table;
                case "object":
                    return ParameterType.Column;
                default:
                    return ParameterType.Value;
            }
        }

        private static CatalogElement ConvertNodeToCatalogElement(JObject node)
        {
            // Each node is read for "type" and "path". A "WorkflowGroup" becomes a folder whose
            // children are converted recursively, and every other type becomes a function element.
            var type = node.GetValue("type").Value<string>();
            var path = node.GetValue("path").Value<string>();
            CatalogElement element = null;
            if (type == "WorkflowGroup")
            {
                element = new FolderCatalogElement(path, KnimeProviderName);
                JToken childrenToken;
                if (node.TryGetValue("children", out childrenToken))
                {
                    foreach (JToken child in childrenToken.Value<JArray>())
                    {
                        // Child entries that are not JSON objects are skipped.
                        if (child.Type == JTokenType.Object)
                        {
                            element.Children.Add(ConvertNodeToCatalogElement(child as JObject));
                        }
                    }
                }
            }
            else
            {
                element = new ProviderFunctionCatalogElement(path, KnimeProviderName);
            }
            return element;

        }

        #endregion Interface Implementations

        public string CreateJobAndGetId(string p_workflowPath)
        {
            // Returns the "id" of the created job as text, or an empty string when CreateJob
            // returned null because the model failed Validate.
            var createJobResult = CreateJob(p_workflowPath);
            if (createJobResult != null)
            {
                return createJobResult.GetValue("id").ToString();
            }
            else
            {
                return string.Empty;
            }

        }

        public JObject CreateJob(string p_workflowPath)
        {
            // Validate may log in first as a side effect.
            if (Validate())
            {
                return _knimeClient.CreateJob(p_workflowPath);
            }
            else
            {
                Logger.Error("Current Model is not valid. Check authentication And/Or call your IT support.");
                return null;
            }
        }

        public JObject ExecuteJob(string jobId, MultipartFormDataContent p_content)
        {
            if (Validate())
            {
                // The timeout is read from the provider preferences on every call, so a changed
                // setting applies to the next job. Its default is 600 seconds.
                var workflowTimeout = ApplicationContext.Context.GetProviderPreference<KnimeProviderPreferences>("knime").WorkflowTimeoutInSeconds;
                return _knimeClient.ExecuteJob(jobId, p_content, workflowTimeout);
            }
            else
            {
                Logger.Error(KnimeProviderName + " model is not validate, please check authentication");
                return null;
            }
        }

        public Stream DownloadResource(string p_outputParameterName, string p_jobId)
        {
            // Downloading and deleting go straight to the client without calling Validate.
            return _knimeClient.DownloadResource(p_outputParameterName, p_jobId);

        }

        public void DeleteJob(string p_jobId)
        {
            _knimeClient.DeleteJob(p_jobId);
        }

        private void KnimeProviderModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Forwards credential changes to the client. A change to either Password or
            // EncryptedPassword sends the Password value, so the client gets whatever Password
            // returns after the change.
            if (e.PropertyName == "Username" && _knimeClient != null)
                _knimeClient.Username = Username;

            if (e.PropertyName == "Password" || e.PropertyName == "EncryptedPassword")
            {
                if (_knimeClient != null)
                    _knimeClient.Password = Password;
            }
        }
        /// <summary>
        /// Created once in the constructor and kept for the model's lifetime.
        /// </summary>
        private readonly KnimeClient _knimeClient;
    }
}
