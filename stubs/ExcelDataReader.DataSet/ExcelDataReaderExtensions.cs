// Stand-in for the package ExcelDataReader.DataSet, which is not served here: only what
// DbDownload calls. It reads every sheet of the reader into a DataTable named after the sheet,
// taking the first row as the column names when UseHeaderRow is set.
using System;
using System.Data;

namespace ExcelDataReader
{
    public class ExcelDataSetConfiguration
    {
        public Func<IExcelDataReader, ExcelDataTableConfiguration> ConfigureDataTable { get; set; }
    }

    public class ExcelDataTableConfiguration
    {
        public bool UseHeaderRow { get; set; }
    }

    public static class ExcelDataReaderExtensions
    {
        public static DataSet AsDataSet(this IExcelDataReader self, ExcelDataSetConfiguration configuration)
        {
            DataSet ds = new DataSet();
            do
            {
                DataTable table = new DataTable(self.Name);
                bool useHeaderRow = configuration?.ConfigureDataTable?.Invoke(self)?.UseHeaderRow == true;
                while (self.Read())
                {
                    object[] values = new object[self.FieldCount];
                    for (int i = 0; i < values.Length; i++)
                        values[i] = self.GetValue(i);
                    if (table.Columns.Count == 0)
                    {
                        for (int i = 0; i < values.Length; i++)
                        {
                            string name = useHeaderRow ? Convert.ToString(values[i]) : "";
                            table.Columns.Add(name == "" || table.Columns.Contains(name) ? "Column" + i : name, typeof(object));
                        }
                        if (useHeaderRow)
                            continue;
                    }
                    table.Rows.Add(values);
                }
                ds.Tables.Add(table);
            } while (self.NextResult());
            return ds;
        }
    }
}
