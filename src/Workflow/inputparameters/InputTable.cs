/*
 * Models the sample table of a run. Columns describe each file type, and rows hold one path per
 * column, keyed by column name. InputTable.Clone copies columns and rows deeply enough that
 * changing the copy's cells or extension arrays leaves the original alone.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zensaro.WorkflowFramework
{
    public enum ColumnType
    {
        Input,
        Output
    }

    public enum PathOption
    {
        FileName,
        FullPath
    }

    /// <summary>
    /// One column of the sample table. A cell holds a path without its extension; Extensions add them.
    /// </summary>
    public class InputColumn
    {
        public string ColumnName { get; set; }
        public string DisplayName { get; set; }
        public ColumnType ColumnType { get; set; }
        public PathOption PathOption { get; set; }
        public string[] Extensions { get; set; }
        public bool IsOptional { get; set; }
        public bool CopyToLocal { get; set; }
        public string LocalDataSourceName { get; set; }
        public bool RequireLock { get; set; }
        public string LockDataSourceName { get; set; }
        public string Analysis { get; set; }

        internal InputColumn Clone()
        {
            InputColumn copy = (InputColumn)MemberwiseClone();
            // The extension array is copied as well; a memberwise clone alone would share it with
            // the original. The other members are strings, enums and bools.
            copy.Extensions = Extensions == null ? null : (string[])Extensions.Clone();
            return copy;
        }
    }

    public class InputRow
    {
        /// <summary>
        /// Cells are keyed by ColumnName rather than by column object, so a cloned column still
        /// indexes the cloned row, and two columns with the same name share one cell.
        /// </summary>
        private readonly Dictionary<string, string> _cells = new Dictionary<string, string>();

        /// <summary>
        /// The cell of the column; an unset cell is null.
        /// </summary>
        public string this[InputColumn column]
        {
            get
            {
                string value;
                return _cells.TryGetValue(column.ColumnName, out value) ? value : null;
            }
            // Setting a cell again overwrites it.
            set { _cells[column.ColumnName] = value; }
        }

        internal InputRow Clone()
        {
            InputRow copy = new InputRow();
            foreach (KeyValuePair<string, string> cell in _cells)
            {
                copy._cells.Add(cell.Key, cell.Value);
            }
            return copy;
        }
    }

    public class InputTable
    {
        public InputColumn[] Columns { get; set; }
        public InputRow[] Rows { get; set; }

        /// <summary>
        /// A null Columns or Rows makes Select throw ArgumentNullException.
        /// </summary>
        public InputTable Clone()
        {
            return new InputTable
            {
                Columns = Columns.Select(c => c.Clone()).ToArray(),
                Rows = Rows.Select(r => r.Clone()).ToArray()
            };
        }
    }
}
