/*
 * Exports a DataTable to an .xlsx file picked in a save dialog, writing only rows whose IsSelected
 * column is true or, after the user confirms, every row when none are selected. The DataTable
 * overload builds an ExcelGrid with the given columns and passes it to the grid overload, which
 * names the file from an optional prefix and today's date and writes it.
 */
using Export;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace PAY.Client.Utils
{
    public class ExportUtils
    {
        /// <summary>
        /// 把数据导出至Excel表格
        /// </summary>
        /// <param name="dt">数据源</param>
        /// <param name="columns">导出的列</param>
        public static void ToExcel(DataTable dt, List<ExcelGridTextColumn> columns, string defaultFileName)
        {
            if (dt == null || dt.Rows.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.NoData"));
                return;
            }

            // dt must have an IsSelected column, or this filter expression cannot be evaluated.
            var selectedRows = dt.Select("IsSelected = True");

            ExcelGrid excelGrid = new ExcelGrid();
            excelGrid.Columns.AddRange(columns);

            if (selectedRows.Length == 0)
            {
                MessageBoxResult result = MessageBox.Show(Language.Get("Lang.ConfirmExportAll"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question);

                if (result == MessageBoxResult.OK)
                {
                    excelGrid.ItemSource = dt;
                }
                else
                {
                    return;
                }
            }
            else
            {
                // Clone copies only the schema, so the grid receives just the selected rows copied
                // in next, and dt itself is left unchanged.
                excelGrid.ItemSource = dt.Clone();
                selectedRows.CopyToDataTable(excelGrid.ItemSource, LoadOption.OverwriteChanges);
            }

            ToExcel(excelGrid, defaultFileName);
        }

        public static void ToExcel(ExcelGrid excelGrid, string defaultFileName)
        {
            string fileName = DateTime.Now.ToString("yyyyMMdd");

            if (!string.IsNullOrWhiteSpace(defaultFileName))
                fileName = defaultFileName + "-" + DateTime.Now.ToString("yyyyMMdd");

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.FileName = fileName;
            dlg.DefaultExt = "xlsx";
            dlg.Filter = "excel|*.xlsx";
            dlg.AddExtension = true;
            dlg.RestoreDirectory = true;

            // ShowDialog returns a nullable bool, so both cancel (false) and null skip the export.
            if (dlg.ShowDialog() == true)
            {
                if (!string.IsNullOrWhiteSpace(dlg.FileName))
                {
                    excelGrid.ToExcel(dlg.FileName, null);
                    MessageBox.Show(Language.Get("Lang.ExportSuccess"));
                }
            }
        }
    }
}
