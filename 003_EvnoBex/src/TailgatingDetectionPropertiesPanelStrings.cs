/*
 * Keeps the tailgating panel's four direction labels. GetLangValues passes each one by reference
 * to Days.GetItem for in-place replacement, separately from the same-text fields in
 * FlowCountinglPropertiesPanelStrings.
 */
namespace EvnoBex
{
    public class TailgatingDetectionPropertiesPanelStrings
    {
        public static void GetLangValues()
        {
            Days.GetItem(ref FromOutToIn);
            Days.GetItem(ref Directions);
            Days.GetItem(ref Both);
            Days.GetItem(ref FromInToOut);
        }
        public static string FromOutToIn = "From Out To In";
        public static string Directions = "Directions:";
        public static string Both = "Both Directions";
        public static string FromInToOut = "From In To Out";

    }
}
