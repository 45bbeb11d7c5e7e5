/*
 * Holds the PTZ control's label strings as public static fields with English defaults.
 * GetLangValues passes each field by reference to Days.GetItem, which can overwrite it in place,
 * so readers see the defaults until that method runs.
 */
using System.Runtime.CompilerServices;

namespace EvnoBex
{
    public class UserControlPTZ
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetLangValues()
        {
            // A field added to this class needs its own call here, or it keeps its default text.
            Days.GetItem(ref SpeedPreset);
            Days.GetItem(ref DelayEffective);
            Days.GetItem(ref Preset);
            Days.GetItem(ref ZoomIn);
            Days.GetItem(ref ZoomOut);
        }
        
        /// <summary>
        /// "Speed/Preset:"
        /// </summary>
        public static string SpeedPreset = "Speed/Preset:";
        
        /// <summary>
        /// "Delay Effective"
        /// </summary>
        public static string DelayEffective = "Delay Effective";
        
        /// <summary>
        /// "Preset"
        /// </summary>
        public static string Preset = "Preset";
        
        /// <summary>
        /// "Zoom In"
        /// </summary>
        public static string ZoomIn = "Zoom In";
        
        /// <summary>
        /// "Zoom Out"
        /// </summary>
        public static string ZoomOut = "Zoom Out";
    }
}
