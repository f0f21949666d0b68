/*
 * Builds untyped DataColumn objects by name, optionally with a default value, mostly for an
 * IsSelected flag column.
 */
namespace PAY.Client.Utils
{
    public class DataColumnUtils
    {
        #region Functions

        /// <summary>
        /// The column keeps DataColumn's default string DataType, so the "True" and "False"
        /// defaults below are strings.
        /// </summary>
        public static System.Data.DataColumn Create(string columnName, object defaultValue)
        {
            System.Data.DataColumn dataColumn = new System.Data.DataColumn();
            dataColumn.ColumnName = columnName;
            dataColumn.DefaultValue = defaultValue;
            return dataColumn;
        }

        public static System.Data.DataColumn Create(string columnName)
        {
            System.Data.DataColumn dataColumn = new System.Data.DataColumn();
            dataColumn.ColumnName = columnName;
            return dataColumn;
        }
        #endregion


        #region Property

        /// <summary>
        /// 获取表示选择的列
        /// </summary>
        public static System.Data.DataColumn IsSelected
        {
            // Each get returns a new column, because one DataColumn can belong to only one
            // DataTable.
            get { return Create("IsSelected"); }
        }

        /// <summary>
        ///  获取表示选择的列，并且默认为Ture
        /// </summary>
        public static System.Data.DataColumn IsSelectedDefaultTrue
        {
            get { return Create("IsSelected", "True"); }
        }

        /// <summary>
        /// Uses the same IsSelected name, with "False" filled into new rows.
        /// </summary>
        public static System.Data.DataColumn IsSelectedDefaultFalse
        {
            get { return Create("IsSelected", "False"); }
        }
        #endregion

    }
}
