/*
 * Keeps one start-request failure message, which GetLangValues hands by reference to Days.GetItem
 * so it can be replaced in place.
 */
namespace EvnoBex
{
    public class CortexAPIRequests
    {
        public static void GetLangValues()
        {
            Days.GetItem(ref CrtxAPIStartRequestFailed);
        }
        public static string CrtxAPIStartRequestFailed = "Start request failed";

    }
}
