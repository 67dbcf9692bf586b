// Stand-in for the analytics host's data API: row readers, the data function invocation and an
// "SBDF" writer and data source. The stand-in's SBDF is a plain text table of its own (a header of
// "name:type" columns, then one tab-separated row a line), not the host's binary format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Spotfire.Dxp.Application;
using Spotfire.Dxp.Data.DataFunctions;

namespace Spotfire.Dxp.Data
{
    public enum DataType
    {
        String,
        Integer,
        Real,
        Boolean
    }

    public enum DataSourcePromptMode
    {
        None,
        ChooseSettings,
        All
    }

    public class DataValue
    {
        public DataValue(object p_validValue)
        {
            ValidValue = p_validValue;
        }

        /// <summary>
        /// The value, or null when the value is not valid.
        /// </summary>
        public object ValidValue { get; }
    }

    public abstract class DataValueCursor
    {
        public abstract DataValue CurrentDataValue { get; }

        public static DataValueCursor<T> Create<T>()
        {
            return new DataValueCursor<T>();
        }
    }

    public class DataValueCursor<T> : DataValueCursor
    {
        public T CurrentValue { get; set; }

        public bool IsCurrentValueValid { get; set; }

        public override DataValue CurrentDataValue
        {
            get { return new DataValue(IsCurrentValueValid ? (object)CurrentValue : null); }
        }
    }

    public class DataRowReaderColumn
    {
        public DataRowReaderColumn(string p_name, DataType p_dataType, DataValueCursor p_cursor)
        {
            Name = p_name;
            DataType = p_dataType;
            Cursor = p_cursor;
        }

        public string Name { get; }
        public DataType DataType { get; }
        public DataValueCursor Cursor { get; }
    }

    /// <summary>
    /// Reads rows one at a time: each column's cursor holds the current row's value.
    /// </summary>
    public abstract class DataRowReader
    {
        private IList<DataRowReaderColumn> _columns;

        public IList<DataRowReaderColumn> Columns
        {
            get { return _columns ?? (_columns = GetColumnsCore().ToList().AsReadOnly()); }
        }

        public bool MoveNext()
        {
            return MoveNextCore();
        }

        protected abstract IEnumerable<DataRowReaderColumn> GetColumnsCore();

        protected abstract bool MoveNextCore();
    }

    /// <summary>
    /// A table held in memory: the rows of data sources, and the inputs the host gives a data
    /// function.
    /// </summary>
    public class TableDataRowReader : DataRowReader
    {
        private readonly List<DataValueCursor<object>> _cursors;
        private int _row = -1;

        public TableDataRowReader(IList<string> p_names, IList<DataType> p_dataTypes, IList<object[]> p_rows)
        {
            Names = p_names;
            DataTypes = p_dataTypes;
            Rows = p_rows;
            _cursors = p_names.Select(p_name => DataValueCursor.Create<object>()).ToList();
        }

        public IList<string> Names { get; }
        public IList<DataType> DataTypes { get; }
        public IList<object[]> Rows { get; }

        protected override IEnumerable<DataRowReaderColumn> GetColumnsCore()
        {
            return Names.Select((p_name, p_index) => new DataRowReaderColumn(p_name, DataTypes[p_index], _cursors[p_index]));
        }

        protected override bool MoveNextCore()
        {
            if (_row + 1 >= Rows.Count)
            {
                return false;
            }
            _row++;
            for (int i = 0; i < _cursors.Count; i++)
            {
                _cursors[i].CurrentValue = Rows[_row][i];
                _cursors[i].IsCurrentValueValid = Rows[_row][i] != null;
            }
            return true;
        }
    }

    public abstract class DataSource
    {
        public DataSourceConnection Connect(IServiceProvider p_serviceProvider, DataSourcePromptMode p_promptMode)
        {
            // Both the service provider and the prompt mode are ignored, so the user is never
            // asked for settings and reading starts at once; in the host, the prompt mode decides
            // whether and how the user is prompted before the connection is made.
            return new DataSourceConnection(ReadCore());
        }

        protected abstract DataRowReader ReadCore();
    }

    public class DataSourceConnection
    {
        private readonly DataRowReader _reader;

        internal DataSourceConnection(DataRowReader p_reader)
        {
            _reader = p_reader;
        }

        public DataRowReader ExecuteQuery2()
        {
            return _reader;
        }
    }

    /// <summary>
    /// Executes a data function the host's way: the executor registered for its service type runs
    /// the invocation, and each prompt model it yields is left unanswered.
    /// </summary>
    public class DataFunction
    {
        private readonly AnalysisApplication _application;

        public DataFunction(AnalysisApplication p_application, DataFunctionDefinition p_definition, IDictionary<string, DataRowReader> p_inputs)
        {
            _application = p_application;
            DataFunctionDefinition = p_definition;
            Inputs = p_inputs;
        }

        public DataFunctionDefinition DataFunctionDefinition { get; }
        public IDictionary<string, DataRowReader> Inputs { get; }
        public IDictionary<string, DataRowReader> Outputs { get; private set; }

        public void Execute()
        {
            var invocation = new DataFunctionInvocation(_application, DataFunctionDefinition, Inputs);
            foreach (object prompt in _application.DataFunctionExecutors[DataFunctionDefinition.ServiceType].ExecuteFunction(invocation))
            {
            }
            Outputs = invocation.Outputs;
        }
    }

    public class DataManager
    {
        public List<DataFunction> DataFunctions { get; } = new List<DataFunction>();
    }

    /// <summary>
    /// Gives the services of the application that imports a data function's results.
    /// </summary>
    public class ImportContext
    {
        private readonly IServiceProvider _serviceProvider;

        internal ImportContext(IServiceProvider p_serviceProvider)
        {
            _serviceProvider = p_serviceProvider;
        }

        public T GetService<T>() where T : class
        {
            return _serviceProvider.GetService(typeof(T)) as T;
        }
    }
}

namespace Spotfire.Dxp.Data.DataFunctions
{
    public class DataFunctionInvocation
    {
        private readonly IDictionary<string, DataRowReader> _inputs;

        public DataFunctionInvocation(IServiceProvider p_application, DataFunctionDefinition p_definition, IDictionary<string, DataRowReader> p_inputs)
        {
            ImportContext = new ImportContext(p_application);
            DataFunctionDefinition = p_definition;
            _inputs = p_inputs;
        }

        public ImportContext ImportContext { get; }
        public DataFunctionDefinition DataFunctionDefinition { get; }
        public IDictionary<string, DataRowReader> Outputs { get; } = new Dictionary<string, DataRowReader>();

        public bool TryGetInput(string p_name, out DataRowReader p_reader)
        {
            return _inputs.TryGetValue(p_name, out p_reader);
        }

        public void SetOutput(string p_name, DataRowReader p_reader)
        {
            Outputs[p_name] = p_reader;
        }
    }
}

namespace Spotfire.Dxp.Data.Import
{
    /// <summary>
    /// Reads the stand-in's SBDF text table from a stream.
    /// </summary>
    public class SbdfFileDataSource : DataSource
    {
        private readonly Stream _stream;

        public SbdfFileDataSource(Stream p_stream)
        {
            _stream = p_stream;
        }

        protected override DataRowReader ReadCore()
        {
            using (var reader = new StreamReader(_stream))
            {
                string[] header = reader.ReadLine().Split('\t');
                var names = header.Select(p_column => p_column.Substring(0, p_column.LastIndexOf(':'))).ToList();
                var types = header.Select(p_column => (DataType)Enum.Parse(typeof(DataType), p_column.Substring(p_column.LastIndexOf(':') + 1))).ToList();
                var rows = new List<object[]>();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] cells = line.Split('\t');
                    rows.Add(cells.Select((p_cell, p_index) => Parse(p_cell, types[p_index])).ToArray());
                }
                return new TableDataRowReader(names, types, rows);
            }
        }

        private static object Parse(string p_cell, DataType p_type)
        {
            if (p_cell.Length == 0)
            {
                return null;
            }
            switch (p_type)
            {
                case DataType.Integer:
                    return int.Parse(p_cell, CultureInfo.InvariantCulture);
                case DataType.Real:
                    return double.Parse(p_cell, CultureInfo.InvariantCulture);
                case DataType.Boolean:
                    return bool.Parse(p_cell);
                default:
                    return Uri.UnescapeDataString(p_cell);
            }
        }
    }
}

namespace Spotfire.Dxp.Data.Export
{
    public class DataWriterTypeIdentifier
    {
        internal DataWriterTypeIdentifier(string p_name)
        {
            Name = p_name;
        }

        public string Name { get; }
    }

    public static class DataWriterTypeIdentifiers
    {
        public static readonly DataWriterTypeIdentifier SbdfDataWriter = new DataWriterTypeIdentifier("SbdfDataWriter");
    }

    /// <summary>
    /// Writes the rows of a reader as the stand-in's SBDF text table.
    /// </summary>
    public class DataWriter
    {
        public void Write(Stream p_stream, DataRowReader p_reader)
        {
            var writer = new StreamWriter(p_stream);
            writer.WriteLine(string.Join("\t", p_reader.Columns.Select(p_column => p_column.Name + ":" + p_column.DataType)));
            while (p_reader.MoveNext())
            {
                writer.WriteLine(string.Join("\t", p_reader.Columns.Select(p_column => Format(p_column.Cursor.CurrentDataValue.ValidValue))));
            }
            writer.Flush();
        }

        private static string Format(object p_value)
        {
            if (p_value == null)
            {
                return string.Empty;
            }
            return p_value is string ? Uri.EscapeDataString((string)p_value) : Convert.ToString(p_value, CultureInfo.InvariantCulture);
        }
    }
}
