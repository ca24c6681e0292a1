/*
 * Excel reports of DataGrids: the grid's visible columns, headers first, one row per item, written
 * as an .xlsx in the temp folder and opened. ExportToExcel takes the items from the list it is
 * given, ExportToExcel2 from the grid itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ClosedXML.Excel;

namespace BelroroUtils
{
    public class ExportToExcel<T, TList> where T : class where TList : List<T>
    {
        private readonly List<T> list;
        private readonly IList<DataGridColumn> columns;

        /// <summary>True once the report has been written and opened.</summary>
        public bool Result { get; private set; }

        public ExportToExcel(List<T> list, IList<DataGridColumn> columns)
        {
            this.list = list;
            this.columns = columns;
        }

        public void GenerateReport()
        {
            Result = false;
            if (list == null || columns == null)
                return;
            ExcelReport.WriteAndOpen(list, columns);
            Result = true;
        }
    }

    public static class ExportToExcel2
    {
        public enum RertunValues
        {
            SuccessOpration,
            // pagingbox names a written report by this value; it is the same outcome.
            ریرایش_شد = SuccessOpration,
            FailedOpration
        }

        public static RertunValues ExportToExcl<T>(DataGrid dg)
        {
            try
            {
                ExcelReport.WriteAndOpen(dg.Items.OfType<T>(), dg.Columns);
                return RertunValues.SuccessOpration;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandle(ex, false);
                return RertunValues.FailedOpration;
            }
        }
    }

    internal static class ExcelReport
    {
        public static string WriteAndOpen(IEnumerable items, IList<DataGridColumn> columns)
        {
            List<DataGridColumn> shown = columns.Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex).ToList();
            string file = Path.Combine(Path.GetTempPath(), "Report " + DateTime.Now.ToString("yyyyMMdd HHmmss") + ".xlsx");
            using (XLWorkbook book = new XLWorkbook())
            {
                IXLWorksheet sheet = book.Worksheets.Add("Report");
                sheet.RightToLeft = true;
                for (int c = 0; c < shown.Count; c++)
                    sheet.Cell(1, c + 1).Value = Convert.ToString(shown[c].Header);
                int r = 2;
                foreach (object item in items)
                {
                    for (int c = 0; c < shown.Count; c++)
                        sheet.Cell(r, c + 1).Value = Convert.ToString(GetValue(item, PathOf(shown[c])));
                    r++;
                }
                sheet.Row(1).Style.Font.Bold = true;
                sheet.Columns().AdjustToContents();
                book.SaveAs(file);
            }
            Process.Start(file);
            return file;
        }

        private static string PathOf(DataGridColumn column)
        {
            Binding binding = (column as DataGridBoundColumn)?.Binding as Binding;
            if (binding != null && binding.Path != null)
                return binding.Path.Path;
            return column.SortMemberPath;
        }

        // Follows a dotted property path; null when a step is missing.
        private static object GetValue(object item, string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            foreach (string name in path.Split('.'))
            {
                if (item == null)
                    return null;
                PropertyInfo prop = item.GetType().GetProperty(name);
                if (prop == null)
                    return null;
                item = prop.GetValue(item, null);
            }
            return item;
        }
    }
}
