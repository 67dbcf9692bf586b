// Stand-in for the analytics host's data function API: definitions saved to and loaded from the
// library, their parameters, and the invocation an executor runs.
using System;
using System.Collections.Generic;
using System.Linq;
using Spotfire.Dxp.Framework.DocumentModel;
using Spotfire.Dxp.Framework.Library;

namespace Spotfire.Dxp.Data.DataFunctions
{
    /// <summary>
    /// Builders collect each parameter's or definition's fields, and Build copies them into
    /// get-only objects, turning the lists into read-only copies and the settings into a new
    /// dictionary, so later builder changes don't reach what was built. A definition built this way
    /// carries an empty library identifier. SaveAs saves an item through the folder's manager, then
    /// stores in that item a copy titled and identified by it. Load returns an item's content when
    /// it is a DataFunctionDefinition, ignores the manager argument, and otherwise throws
    /// ArgumentException.
    /// </summary>
    public enum ParameterType
    {
        Value,
        Column,
        Table
    }

    public class InputParameter
    {
        internal InputParameter(InputParameterBuilder p_builder)
        {
            Name = p_builder.Name;
            DisplayName = p_builder.DisplayName;
            Description = p_builder.Description;
            ParameterType = p_builder.ParameterType;
            IsOptional = p_builder.IsOptional;
            AllowedDataTypes = p_builder.AllowedDataTypes.ToList().AsReadOnly();
        }

        public string Name { get; }
        public string DisplayName { get; }
        public string Description { get; }
        public ParameterType ParameterType { get; }
        public bool IsOptional { get; }
        public IList<DataType> AllowedDataTypes { get; }
    }

    public class InputParameterBuilder
    {
        public InputParameterBuilder(string p_name, ParameterType p_parameterType)
        {
            Name = p_name;
            DisplayName = p_name;
            ParameterType = p_parameterType;
        }

        public string Name { get; }
        public ParameterType ParameterType { get; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool IsOptional { get; set; }
        public List<DataType> AllowedDataTypes { get; } = new List<DataType>();

        public InputParameter Build()
        {
            return new InputParameter(this);
        }
    }

    public class OutputParameter
    {
        internal OutputParameter(OutputParameterBuilder p_builder)
        {
            Name = p_builder.Name;
            Description = p_builder.Description;
            ParameterType = p_builder.ParameterType;
        }

        public string Name { get; }
        public string Description { get; }
        public ParameterType ParameterType { get; }
    }

    public class OutputParameterBuilder
    {
        public OutputParameterBuilder(string p_name, ParameterType p_parameterType)
        {
            Name = p_name;
            ParameterType = p_parameterType;
        }

        public string Name { get; }
        public ParameterType ParameterType { get; }
        public string Description { get; set; }

        public OutputParameter Build()
        {
            return new OutputParameter(this);
        }
    }

    public class DataFunctionDefinitionBuilder
    {
        public DataFunctionDefinitionBuilder(string p_displayName, TypeIdentifier p_serviceType)
        {
            DisplayName = p_displayName;
            ServiceType = p_serviceType;
        }

        public string DisplayName { get; }
        public TypeIdentifier ServiceType { get; }
        public string Description { get; set; }
        public string FunctionName { get; set; }
        public bool AllowCaching { get; set; }
        public List<InputParameter> InputParameters { get; } = new List<InputParameter>();
        public List<OutputParameter> OutputParameters { get; } = new List<OutputParameter>();
        public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>();

        public DataFunctionDefinition Build()
        {
            return new DataFunctionDefinition(DisplayName, ServiceType, Description, FunctionName, AllowCaching, InputParameters, OutputParameters, Settings, Guid.Empty);
        }
    }

    public class DataFunctionDefinition
    {
        internal DataFunctionDefinition(string p_displayName, TypeIdentifier p_serviceType, string p_description, string p_functionName, bool p_allowCaching,
            IEnumerable<InputParameter> p_inputParameters, IEnumerable<OutputParameter> p_outputParameters, IDictionary<string, string> p_settings, Guid p_libraryIdentifier)
        {
            DisplayName = p_displayName;
            ServiceType = p_serviceType;
            Description = p_description;
            FunctionName = p_functionName;
            AllowCaching = p_allowCaching;
            InputParameters = p_inputParameters.ToList().AsReadOnly();
            OutputParameters = p_outputParameters.ToList().AsReadOnly();
            Settings = new Dictionary<string, string>(p_settings);
            LibraryIdentifier = p_libraryIdentifier;
        }

        public string DisplayName { get; }
        public TypeIdentifier ServiceType { get; }
        public string Description { get; }
        public string FunctionName { get; }
        public bool AllowCaching { get; }
        public IList<InputParameter> InputParameters { get; }
        public IList<OutputParameter> OutputParameters { get; }
        public IDictionary<string, string> Settings { get; }
        public Guid LibraryIdentifier { get; }

        public static DataFunctionDefinition Load(LibraryItem p_item, LibraryManager p_libraryManager)
        {
            var definition = p_item.Content as DataFunctionDefinition;
            if (definition == null)
            {
                throw new ArgumentException(p_item.Path + " is not a data function");
            }
            return definition;
        }

        /// <summary>
        /// Saves this definition in a folder under a title; an item of that title is replaced.
        /// </summary>
        public void SaveAs(LibraryItem p_folder, string p_title, IEnumerable<string> p_keywords, out DataFunctionDefinition p_saved)
        {
            LibraryItem item = p_folder.Manager.Save(p_folder, p_title, p_keywords, null);
            p_saved = new DataFunctionDefinition(p_title, ServiceType, Description, FunctionName, AllowCaching, InputParameters, OutputParameters, Settings, item.Id);
            item.Content = p_saved;
        }
    }
}
