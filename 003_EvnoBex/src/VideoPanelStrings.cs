/*
 * Holds the video panel's overlay and object-size labels as static fields. GetLangValues passes
 * all eight by reference to Days.GetItem, so each can be replaced in place.
 */
using System;

namespace EvnoBex
{
    public class VideoPanelStrings
    {
        public static void GetLangValues()
        {
            Days.GetItem(ref MinAndMax);
            Days.GetItem(ref IgnoreZone);
            Days.GetItem(ref Video);
            Days.GetItem(ref LearningRef);
            Days.GetItem(ref Line);
            Days.GetItem(ref TypicalSize);
            Days.GetItem(ref HumanSize);
            Days.GetItem(ref ObjectCapture);
        }
        public static string MinAndMax = "Min And Max";
        /// <summary>
        /// ObjectCapture reads "Object Sizes" and HumanSize reads "Classification", so these names
        /// and their visible texts differ.
        /// </summary>
        public static string ObjectCapture = "Object Sizes";
        public static string HumanSize = "Classification";
        public static string IgnoreZone = "Ignore Zone";
        public static string Video = "Video";
        public static string LearningRef = "Learning Ref.";
        public static string Line = "Line";
        public static string TypicalSize = "Typical Size";

    }
}
