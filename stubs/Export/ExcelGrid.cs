// Stand-in for the Export library's ExcelGrid: only the members that PAY.Client calls. It writes a
// real .xlsx through MiniExcel: a header row of the column headers, then one row per table row,
// each cell through its column's converter.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MiniExcelLibs;

namespace Export
{
    public delegate object ExcelGridConverter(object value);

    public class ExcelGridTextColumn
    {
        public ExcelGridTextColumn(string header, string path, ExcelGridConverter converter = null)
        {
            Header = header;
            Path = path;
            Converter = converter;
        }

        public string Header { get; }

        public string Path { get; }

        public ExcelGridConverter Converter { get; }
    }

    public class ExcelGrid
    {
        public List<ExcelGridTextColumn> Columns { get; } = new List<ExcelGridTextColumn>();

        public DataTable ItemSource { get; set; }

        public void ToExcel(string path, Action<decimal> progress)
        {
            var rows = new List<object[]> { Columns.Select(c => (object)c.Header).ToArray() };
            var count = ItemSource == null ? 0 : ItemSource.Rows.Count;
            for (var i = 0; i < count; i++)
            {
                var row = ItemSource.Rows[i];
                rows.Add(Columns.Select(c =>
                {
                    var value = row.Table.Columns.Contains(c.Path) ? row[c.Path] : null;
                    if (value == DBNull.Value) value = null;
                    return c.Converter == null ? value : c.Converter(value);
                }).ToArray());
                progress?.Invoke((i + 1) * 100m / count);
            }
            MiniExcel.SaveAs(path, rows.Select(r => r.Select((v, i) => new { i, v })
                .ToDictionary(p => "C" + p.i, p => p.v)), printHeader: false, overwriteFile: true);
        }
    }
}
