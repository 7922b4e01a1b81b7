/*
 * Collects shared key strings in one place.
 */
namespace ELSA
{
    /// <summary>
    /// They are static fields rather than const, so they are read at run time and could be
    /// reassigned.
    /// </summary>
    internal static class Constants
    {
        public static string LastSyncDateKey = "LastSyncDate";

        /// <summary>
        /// Keys for the last Mandant and for the suite's address and port.
        /// </summary>
        public static string LastMandantIdKey = "LastMandantId";
        public static string LastMandantNameKey = "LastMandantName";
        public static string LastMandantTypeKey = "LastMandantType";
        public static string LastKnowIPAddressSuiteKey = "LastKnowIPAddressSuite";
        public static string SuiteCommunicationPortKey = "SuiteCommunicationPort";

        /// <summary>
        /// Keys for title, message, values and callback entries.
        /// </summary>
        public static string TitleKey = "Title";
        public static string MessageKey = "Message";
        public static string ValuesKey = "Values";
        public static string CallbackKey = "Callback";
    }
}
