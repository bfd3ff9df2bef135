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
        Csv,
        Tsv
    }

    /// <summary>
    /// 表格：文本按行按列拆开，表头行之后是数据行
    /// </summary>
    [Serializable]
    public class StringGrid
    {
        private string name;
        private CsvType type;
        private List<StringGridRow> rows = new List<StringGridRow>();
        private int dataTopRow;

        public StringGrid(string name, CsvType type, string csvText, int headerRow)
        {
            this.name = name;
            this.type = type;
            dataTopRow = headerRow + 1;
            char separator = type == CsvType.Tsv ? '\t' : ',';
            string[] lines = csvText.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; i++)
            {
                rows.Add(new StringGridRow(i, lines[i].Split(separator)));
            }
        }

        public string Name
        {
            get { return name; }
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
        private int rowIndex;
        private string[] strings;

        public StringGridRow(int rowIndex, string[] strings)
        {
            this.rowIndex = rowIndex;
            this.strings = strings;
        }

        public bool IsEmpty
        {
            get
            {
                for (int i = 0; i < strings.Length; i++)
                {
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
            if (index < 0 || index >= strings.Length)
            {
                throw new IndexOutOfRangeException(string.Format("Row {0} has no cell {1}", rowIndex, index));
            }
            return (T)Convert.ChangeType(strings[index].Trim(), typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
