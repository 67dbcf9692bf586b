/*
 * Turns an in-memory list into a Spotfire row reader. The one column shares a single cursor, so
 * each MoveNext only copies the next list item into that cursor, and the column then reads that
 * row's value.
 */
using System.Collections.Generic;
using Spotfire.Dxp.Data;

namespace Seltezo.DataFunction.DataFunctionExecutors
{
    /// <summary>
    /// A row reader of one column: a row a value.
    /// </summary>
    public class ResultDataRowReader<T> : DataRowReader
    {
        private readonly string _columnName;
        private readonly DataType _dataType;
        private readonly List<T> _values;
        private readonly DataValueCursor<T> _cursor = DataValueCursor.Create<T>();
        /// <summary>
        /// Starts before the first item. The first MoveNextCore moves it to 0, and an empty list
        /// gives no rows at all.
        /// </summary>
        private int _index = -1;

        public ResultDataRowReader(string p_columnName, DataType p_dataType, List<T> p_values)
        {
            _columnName = p_columnName;
            _dataType = p_dataType;
            _values = p_values;
        }

        protected override IEnumerable<DataRowReaderColumn> GetColumnsCore()
        {
            yield return new DataRowReaderColumn(_columnName, _dataType, _cursor);
        }

        protected override bool MoveNextCore()
        {
            if (_index + 1 >= _values.Count)
            {
                return false;
            }
            _index++;
            _cursor.CurrentValue = _values[_index];
            // A null item is marked invalid, which Spotfire reads as an empty value.
            _cursor.IsCurrentValueValid = _values[_index] != null;
            return true;
        }
    }
}
