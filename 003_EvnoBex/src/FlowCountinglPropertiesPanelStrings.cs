/*
 * Holds the flow-counting panel's direction, scene and U-shape mode labels in static fields that
 * start with the text written here. GetLangValues passes every field by reference to Days.GetItem
 * so that each can be swapped in place.
 */
namespace EvnoBex
{
    public class FlowCountinglPropertiesPanelStrings
    {
        public static void GetLangValues()
        {
            // Because each call uses ref, running GetLangValues again gives GetItem whatever the
            // previous run left in the field, not the initializer.
            Days.GetItem(ref FromOutToIn);
            Days.GetItem(ref Directions);
            Days.GetItem(ref Both);
            Days.GetItem(ref FromInToOut);
            Days.GetItem(ref FlowDirection);
            Days.GetItem(ref Downwards);
            Days.GetItem(ref Upwards);
            Days.GetItem(ref ShoppingCarts);
            Days.GetItem(ref UShapeMode);
            Days.GetItem(ref UShapeUp);
            Days.GetItem(ref UShapeDown);
        }
        /// <summary>
        /// These four fields repeat the texts in TailgatingDetectionPropertiesPanelStrings but are
        /// separate fields, so each class needs its own GetLangValues call.
        /// </summary>
        public static string FromOutToIn = "From Out To In";
        public static string Directions = "Directions:";
        public static string Both = "Both Directions";
        public static string FromInToOut = "From In To Out";
        public static string FlowDirection = "Flow Direction";
        public static string Downwards = "Downwards";
        public static string Upwards = "Upwards";
        public static string ShoppingCarts = "Supermarket Scene: Expect Shopping Carts";
        public static string UShapeMode = "U-Shape mode";
        public static string UShapeUp = "Up";
        public static string UShapeDown = "Down";

    }
}
