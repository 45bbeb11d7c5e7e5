/*
 * Keeps connection event texts in static fields. GetLangValues passes each one by reference to
 * Days.GetItem, which may overwrite it.
 */
namespace EvnoBex
{
    public class EventsList
    {
        public static void GetLangValues()
        {
            Days.GetItem(ref SiteConnected);
            Days.GetItem(ref SiteDisconnected);
            Days.GetItem(ref Disconnected);
            Days.GetItem(ref Connected);
        }
        /// <summary>
        /// The field name and the text differ: SiteConnected reads "System Connected".
        /// </summary>
        public static string SiteConnected = "System Connected";
        public static string SiteDisconnected = "System Disconnected";
        public static string Connected = "Connected";
        public static string Disconnected = "Disconnected";

    }
}
