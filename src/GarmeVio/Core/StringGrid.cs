/*
 * Splits text into rows of comma-separated cells, with a header row index marking where data
 * starts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GarmeVio.Core
{
    /// <summary>
    /// 表格文本格式
    /// </summary>
    public enum CsvType
    {
        Csv
    }

    /// <summary>
    /// 表格：文本按行按列拆开，表头行之后是数据行
    /// </summary>
    [Serializable]
    public class StringGrid
    {
        private List<StringGridRow> rows = new List<StringGridRow>();
        private int dataTopRow;

        public StringGrid(string name, CsvType type, string csvText, int headerRow)
        {
            // With headerRow 0, data starts at row 1.
            dataTopRow = headerRow + 1;
            // Both CRLF and LF end a line; a trailing newline leaves a last row with one empty
            // cell, e.g. "a,b\n1,2\n" gives three rows.
            string[] lines = csvText.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; i++)
            {
                // Cells split on every comma and quotes get no special handling, so a quoted comma
                // still starts a new cell.
                rows.Add(new StringGridRow(lines[i].Split(',')));
            }
        }

        /// <summary>
        /// Every line of the text, the ones above the data included.
        /// </summary>
        public List<StringGridRow> Rows
        {
            get { return rows; }
        }

        public int DataTopRow
        {
            get { return dataTopRow; }
        }
    }

    /// <summary>
    /// 表格的一行
    /// </summary>
    [Serializable]
    public class StringGridRow
    {
        private string[] strings;

        public StringGridRow(string[] strings)
        {
            this.strings = strings;
        }

        public bool IsEmpty
        {
            get
            {
                for (int i = 0; i < strings.Length; i++)
                {
                    // A row counts as empty when every cell is blank after trimming, like the
                    // single-empty-cell row a trailing newline produces.
                    if (!string.IsNullOrEmpty(strings[i].Trim()))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public T ParseCell<T>(int index)
        {
            // Trims the cell and converts it with the invariant culture, so " 1.5 " becomes 1.5 as
            // a float whatever the device's locale; text that doesn't parse throws
            // FormatException.
            return (T)Convert.ChangeType(strings[index].Trim(), typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
