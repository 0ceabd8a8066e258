namespace ZENLEREX.Win.Common
{
    using ZENLEREX.WebService;

    /// <summary>Values shared by the whole client, set at its start.</summary>
    public static class StaticVariable
    {
        /// <summary>The application server that every operation is sent to.</summary>
        public static ZENLEREXWebService sZENLEREXWebService;

        public static string MessageBoxTitle;

        /// <summary>Code of the user who runs the client.</summary>
        public static string OperationUserCode;
    }
}
