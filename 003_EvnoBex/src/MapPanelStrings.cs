/*
 * Holds the map panel's texts as public static strings with English initial text: action labels,
 * confirmation prompts and failure messages. GetLangValues hands every field by reference to
 * Days.GetItem, which can replace the text in place. A field read before that call still holds its
 * initializer. The fields are not readonly, so any code in the program can also overwrite them.
 */
using System.Linq;

namespace EvnoBex
{
    public class MapPanelStrings
    {
        /// <summary>
        /// C# runs these static initializers before GetLangValues first touches the fields. The
        /// first GetItem call on each field therefore receives the text written below, and any
        /// later call receives the field's current value.
        /// </summary>
        public static void GetLangValues()
        {
            Days.GetItem(ref CameraRemovalAreYouSure);
            Days.GetItem(ref CameraRemoval);
            Days.GetItem(ref CameraRemovalFailed);
            Days.GetItem(ref TheCameraIsAlreadyLinkedToOtherMapItWillBeRemoved);
            Days.GetItem(ref TheCameraIsAlreadyLinkedToThisMap);
            Days.GetItem(ref On);
            Days.GetItem(ref CamerasAreLinkedToMapAreYouSure);
            Days.GetItem(ref CameraIsLinkedToMapAreYouSure);
            Days.GetItem(ref DeleteCameraFromMap);
            Days.GetItem(ref MapAlreadyExists);
            Days.GetItem(ref MapLoadingFailed);
            Days.GetItem(ref MapsAmountIsTheMaximumAllowed);
            Days.GetItem(ref SetMapFailed);
            Days.GetItem(ref GetMapsListFailed);
            Days.GetItem(ref GetMapFailed);
            Days.GetItem(ref TheMapIsInUse);
            Days.GetItem(ref PermissionToVideoDenied);
            Days.GetItem(ref SaveAllMaps);
            Days.GetItem(ref Mapping);
            Days.GetItem(ref MapNameIsTooLong);
            Days.GetItem(ref ZoomIn);
            Days.GetItem(ref ZoomOut);
        }
        /// <summary>
        /// A field gets a replaceable text only if it has a GetItem call above. Adding a new
        /// message therefore takes both a field here and a call in GetLangValues.
        /// </summary>
        public static string ZoomIn = "Zoom In";
        public static string ZoomOut = "Zoom Out";
        public static string CameraRemovalAreYouSure = "Are you sure you want to delete the camera from the map?";
        public static string CameraRemoval = "Camera Removal";
        public static string CameraRemovalFailed = "Camera removal failed.";
        /// <summary>
        /// This prompt tells the user that pressing OK moves the camera. Any change to the wording
        /// should still describe what happens on OK.
        /// </summary>
        public static string TheCameraIsAlreadyLinkedToOtherMapItWillBeRemoved = "The camera is already linked to another map. If you press the OK button it will be moved to the current Map";
        public static string TheCameraIsAlreadyLinkedToThisMap = "The camera is already linked to the displayed map";
        public static string On = "On";
        /// <summary>
        /// These are plural and singular forms of the same removal prompt, kept as two independent
        /// fields. Choosing between them is up to the code that reads them.
        /// </summary>
        public static string CamerasAreLinkedToMapAreYouSure = "Cameras are linked to the map. Are you sure you want to remove the map?";
        public static string CameraIsLinkedToMapAreYouSure = "A camera is linked to the map. Are you sure you want to remove the map?";
        public static string DeleteCameraFromMap = "Delete camera from map";
        public static string MapAlreadyExists = "Map already exists. Please choose a new map.";
        public static string MapLoadingFailed = "Map Loading Failed";
        public static string MapsAmountIsTheMaximumAllowed = "Maps amount is the maximum allowed.";
        /// <summary>
        /// SetMapFailed holds a save-failure message. When tracing where it appears, search by
        /// field name, not by the word "set".
        /// </summary>
        public static string SetMapFailed = "Couldn't save the map. Please try again later";
        public static string GetMapsListFailed = "Couldn't get the maps list";
        public static string GetMapFailed = "Couldn't get the map";
        public static string TheMapIsInUse = "The map is in use";
        public static string PermissionToVideoDenied = "Video permission is denied";
        public static string SaveAllMaps = "Save All Maps";
        public static string Mapping = "Mapping";
        /// <summary>
        /// The text states no length limit, so the message itself does not tell the user how short
        /// the name must be.
        /// </summary>
        public static string MapNameIsTooLong = "Map name is too long. Please give the map a different name";


    }
}
