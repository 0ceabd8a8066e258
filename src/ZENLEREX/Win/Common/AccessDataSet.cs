namespace ZENLEREX.Win.Common
{
    using System.Data;

    public class AccessDataSet
    {
        /// <summary>
        /// A DataSet to send to the server: its table "Head" names, in column ObjectCode, the server
        /// operation; the caller adds the operation's tables.
        /// </summary>
        public DataSet CreatInDataSet(string objectCode)
        {
            DataSet dstin = new DataSet("InDataSet");
            DataTable head = dstin.Tables.Add("Head");
            head.Columns.Add("ObjectCode");
            head.Rows.Add(objectCode);
            return dstin;
        }
    }
}
