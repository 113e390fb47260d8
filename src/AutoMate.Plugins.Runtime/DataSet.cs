/*
 * A table held as a list of column headers and a list of rows, each row a list of cell objects.
 */
using System.Collections.Generic;

namespace AutoMate.Plugins.Types
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class DataSet
  {
    public DataSet()
    {
      // Both lists start empty and have private setters, so callers fill them rather than replace
      // them.
      Columns = new List<Column>();
      Rows = new List<Row>();
    }

    public List<Column> Columns { get; private set; }

    public List<Row> Rows { get; private set; }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class Column
    {
      public string Header { get; set; }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class Row
    {
      public Row()
      {
        Cells = new List<object>();
      }

      public List<object> Cells { get; private set; }
    }
  }
}
