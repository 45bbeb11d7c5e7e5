/*
 * Holds the car-counting panel's direction and view labels as public static string fields with
 * initial text. GetLangValues passes each field by reference to Days.GetItem, which can overwrite
 * that field in place.
 */
namespace EvnoBex
{
    public class CarCountinglPropertiesPanelStrings
    {
        public static void GetLangValues()
        {
            Days.GetItem(ref CarsDirection);
            Days.GetItem(ref UpToDown);
            Days.GetItem(ref LeftToRight);
            Days.GetItem(ref RightToLeft);
            Days.GetItem(ref DownToUp);
            Days.GetItem(ref TopView);
            Days.GetItem(ref SideView);
        }
        /// <summary>
        /// A caller that reads these fields before GetLangValues runs gets the text written here.
        /// </summary>
        public static string CarsDirection = "Cars Direction:";
        public static string UpToDown = "Up To Down";
        public static string LeftToRight = "Left To Right";
        public static string RightToLeft = "Right To Left";
        public static string DownToUp = "Down To Up";
        public static string TopView = "Top View";
        public static string SideView = "Side View";

    }
}
