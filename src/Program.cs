namespace ZENLEREX.Client.Cwzz
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using ZENLEREX.WebService;
    using ZENLEREX.Win.Common;

    /// <summary>
    /// The start. Sign-in is not rebuilt: the operating user is the login name of whoever runs the
    /// program, and the server is the stand-in on the data file CashBook.xml beside it.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.Run(Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CashBook.xml")));
        }

        /// <summary>Sets up the client on the server's data file and creates the journal form.</summary>
        public static Cwzz_CashBookListEdit Start(string dataFile)
        {
            StaticVariable.MessageBoxTitle = "系统提示";
            StaticVariable.OperationUserCode = Environment.UserName;
            StaticVariable.sZENLEREXWebService = new ZENLEREXWebService(dataFile);
            return new Cwzz_CashBookListEdit();
        }
    }
}
