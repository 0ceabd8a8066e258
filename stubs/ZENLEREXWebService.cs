// Stand-in for the application server behind StaticVariable.sZENLEREXWebService, run in process.
// It keeps the tables CashBook and CashierBalance in a DataSet read from its data file
// (stubs/CashBook.xml, copied beside the program) and writes each change back to that file.
namespace ZENLEREX.WebService
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;

    public class ZENLEREXWebService
    {
        private readonly string dataFile;
        private readonly DataSet data = new DataSet("CashBookData");
        private readonly DataTable book;
        private readonly DataTable balance;

        public ZENLEREXWebService(string dataFile)
        {
            this.dataFile = dataFile;
            this.book = this.data.Tables.Add("CashBook");
            this.book.Columns.Add("CashBookID", typeof(int));
            this.book.Columns.Add("CashierCode");
            this.book.Columns.Add("KjYear", typeof(int));
            this.book.Columns.Add("Period", typeof(int));
            this.book.Columns.Add("DeptCode");
            this.book.Columns.Add("BillDate");
            this.book.Columns.Add("Summary");
            this.book.Columns.Add("FMoneyDR", typeof(decimal));
            this.book.Columns.Add("FMoneyCR", typeof(decimal));
            this.balance = this.data.Tables.Add("CashierBalance");
            this.balance.Columns.Add("CashierCode");
            this.balance.Columns.Add("KjYear", typeof(int));
            this.balance.Columns.Add("BalanceStart", typeof(decimal));
            foreach (DataColumn column in this.book.Columns.Cast<DataColumn>().Concat(this.balance.Columns.Cast<DataColumn>()))
            {
                column.ColumnMapping = MappingType.Attribute;
            }
            this.data.ReadXml(dataFile);
        }

        /// <summary>
        /// Runs the operation that dstin's table "Head" names. A failure returns false, and dstout
        /// holds table "Exception" with the reason in column Message.
        /// </summary>
        public bool Execute(DataSet dstin, ref DataSet dstout)
        {
            dstout = new DataSet();
            string objectCode = dstin.Tables["Head"].Rows[0]["ObjectCode"].ToString();
            try
            {
                switch (objectCode)
                {
                    case "Cwzz_CashBookListEdit_QueryAll":
                        this.QueryAll(Conditions(dstin), dstout);
                        break;
                    case "Cwzz_CashBookListEdit_ValiDate":
                        ValiDate(Conditions(dstin));
                        break;
                    case "Cwzz_CashBookListEdit_EditQuery":
                        this.Record(Conditions(dstin)["CashBookID"]);
                        break;
                    case "Cwzz_CashBookListEdit_Insert":
                        DataRow record = this.book.NewRow();
                        record["CashBookID"] = this.book.Rows.Cast<DataRow>().Select(r => (int)r["CashBookID"]).DefaultIfEmpty().Max() + 1;
                        Store(dstin.Tables["BaseSetDataTable"].Rows[0], record);
                        this.book.Rows.Add(record);
                        this.Save();
                        dstout.Tables.Add("CurrentID").Columns.Add("Value");
                        dstout.Tables["CurrentID"].Rows.Add(record["CashBookID"]);
                        break;
                    case "Cwzz_CashBookListEdit_Delete":
                        this.book.Rows.Remove(this.Record(Conditions(dstin)["CashBookID"]));
                        this.Save();
                        break;
                    case "Cwzz_CashBookListEdit_Update":
                        DataRow row = dstin.Tables["BaseSetDataTable"].Rows[0];
                        Store(row, this.Record(row["CashBookID"].ToString()));
                        this.Save();
                        break;
                    default:
                        throw new ArgumentException("服务端没有操作" + objectCode + "！");
                }
                return true;
            }
            catch (Exception ex)
            {
                DataTable exception = dstout.Tables.Add("Exception");
                exception.Columns.Add("Message");
                exception.Rows.Add(ex.Message);
                return false;
            }
        }

        private void Save()
        {
            this.data.WriteXml(this.dataFile);
        }

        /// <summary>The stored record of that ID; a failure when there is none.</summary>
        private DataRow Record(string id)
        {
            DataRow record = this.book.Rows.Cast<DataRow>().FirstOrDefault(r => r["CashBookID"].ToString() == id);
            if (record == null)
            {
                throw new ArgumentException("记录" + id + "已不存在！");
            }
            return record;
        }

        /// <summary>Copies a journal row from the client into a record; the amounts must be numbers, empty is 0.</summary>
        private static void Store(DataRow row, DataRow record)
        {
            DateTime date = DateTime.Parse(row["BillDate"].ToString(), CultureInfo.InvariantCulture);
            decimal debit = Number(row["FMoneyDR"].ToString());
            decimal credit = Number(row["FMoneyCR"].ToString());
            foreach (string name in new string[] { "CashierCode", "KjYear", "Period", "DeptCode", "Summary" })
            {
                record[name] = row[name];
            }
            record["BillDate"] = date.ToString("yyyy-MM-dd");
            record["FMoneyDR"] = debit;
            record["FMoneyCR"] = credit;
        }

        private static decimal Number(string text)
        {
            decimal amount = 0;
            if ((text.Trim() != "") && !decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out amount))
            {
                throw new ArgumentException("金额" + text + "不是数字！");
            }
            return amount;
        }

        /// <summary>BillDate must be a date in that year and period.</summary>
        private static void ValiDate(Dictionary<string, string> condition)
        {
            DateTime date;
            if (!DateTime.TryParse(condition["BillDate"], CultureInfo.InvariantCulture, DateTimeStyles.None, out date) || (date.Year.ToString() != condition["KjYear"]) || (date.Month.ToString() != condition["Period"]))
            {
                throw new ArgumentException("日期" + condition["BillDate"] + "不在" + condition["KjYear"] + "年" + condition["Period"] + "期内！");
            }
        }

        private static Dictionary<string, string> Conditions(DataSet dstin)
        {
            return dstin.Tables["QueryCondition"].Rows.Cast<DataRow>().ToDictionary(r => r["Name"].ToString(), r => r["Value"].ToString());
        }

        private static string Amount(decimal value)
        {
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The cashier's rows of that year and period in the date range and department, and the
        /// period's opening and closing balances when the cashier has an opening balance that year.
        /// </summary>
        private void QueryAll(Dictionary<string, string> condition, DataSet dstout)
        {
            string cashier = condition["CashierCode"];
            int year = int.Parse(condition["KjYear"]);
            int period = int.Parse(condition["Period"]);
            DataTable result = dstout.Tables.Add("BaseSetDataTable");
            foreach (string name in new string[] { "CashBookID", "CashierCode", "KjYear", "Period", "DeptCode" })
            {
                DataColumn column = result.Columns.Add(name);
                column.ColumnMapping = MappingType.Hidden;
                string value;
                column.DefaultValue = condition.TryGetValue(name, out value) ? (object)value : DBNull.Value;
            }
            result.Columns.Add("BillDate").Caption = "日期";
            result.Columns.Add("Summary").Caption = "摘要";
            result.Columns.Add("FMoneyDR").Caption = "借方";
            result.Columns.Add("FMoneyCR").Caption = "贷方";
            IEnumerable<DataRow> yearRows = this.book.Rows.Cast<DataRow>().Where(r => ((string)r["CashierCode"] == cashier) && ((int)r["KjYear"] == year));
            IEnumerable<DataRow> periodRows = yearRows.Where(r => (int)r["Period"] == period);
            foreach (DataRow row in periodRows.Where(r => Within(r, condition)).OrderBy(r => (string)r["BillDate"]).ThenBy(r => (int)r["CashBookID"]))
            {
                decimal debit = (decimal)row["FMoneyDR"];
                decimal credit = (decimal)row["FMoneyCR"];
                result.Rows.Add(row["CashBookID"], cashier, year, period, row["DeptCode"], row["BillDate"], row["Summary"], (debit == 0) ? "" : Amount(debit), (credit == 0) ? "" : Amount(credit));
            }
            DataRow opening = this.balance.Rows.Cast<DataRow>().FirstOrDefault(r => ((string)r["CashierCode"] == cashier) && ((int)r["KjYear"] == year));
            if (opening != null)
            {
                decimal start = (decimal)opening["BalanceStart"] + yearRows.Where(r => (int)r["Period"] < period).Sum(r => (decimal)r["FMoneyDR"] - (decimal)r["FMoneyCR"]);
                decimal end = start + periodRows.Sum(r => (decimal)r["FMoneyDR"] - (decimal)r["FMoneyCR"]);
                DataTable balances = dstout.Tables.Add("BalanceStart");
                balances.Columns.Add("BalanceStart");
                balances.Columns.Add("BalanceEnd");
                balances.Rows.Add(Amount(start), Amount(end));
            }
        }

        /// <summary>Whether the row is in the condition's date range and department; an empty one filters nothing.</summary>
        private static bool Within(DataRow row, Dictionary<string, string> condition)
        {
            string date = (string)row["BillDate"];
            return ((condition["BillDateBegin"] == "") || (string.CompareOrdinal(date, condition["BillDateBegin"]) >= 0))
                && ((condition["BillDateEnd"] == "") || (string.CompareOrdinal(date, condition["BillDateEnd"]) <= 0))
                && ((condition["DeptCode"] == "") || ((string)row["DeptCode"] == condition["DeptCode"]));
        }
    }
}
