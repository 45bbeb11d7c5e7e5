using System;
using System.Runtime.CompilerServices;

namespace EvnoBex
{
    
    
    /// <summary>
    /// Holds the display texts used by the full-screen view, starting in English.
    /// </summary>
    public class UserControlFullScreen
    {
        /// <summary>
        /// NoInlining keeps this method as its own call frame. Each field goes to Days.GetItem by
        /// ref so it may be replaced in place, and any field not replaced stays English.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetLangValues()
        {
            Days.GetItem(ref Succession);
            Days.GetItem(ref Close);
            Days.GetItem(ref ExitFullScreen);
            Days.GetItem(ref TimeTypeTheSorting);
            // These three counts end with an open parenthesis. The displaying code is expected to
            // append the number and the closing bracket, so a translation should keep that
            // trailing "(".
            Days.GetItem(ref AlarmCount);
            Days.GetItem(ref AlreadyManageCount);
            Days.GetItem(ref NotManageCount);
            Days.GetItem(ref Confirm);
            Days.GetItem(ref FalsePositives);
        }
        
        /// <summary>
        /// "Succession"
        /// </summary>
        public static string Succession = "Succession";
        
        /// <summary>
        /// "Close"
        /// </summary>
        public static string Close = "Close";
        
        /// <summary>
        /// "Exit Full Screen"
        /// </summary>
        public static string ExitFullScreen = "Exit Full Screen";
        
        /// <summary>
        /// "Time/Type The Sorting"
        /// </summary>
        public static string TimeTypeTheSorting = "Time/Type The Sorting";
        
        /// <summary>
        /// "Alarm Count("
        /// </summary>
        public static string AlarmCount = "Alarm Count(";
        
        /// <summary>
        /// "Already Manage Count("
        /// </summary>
        public static string AlreadyManageCount = "Already Manage Count(";
        
        /// <summary>
        /// "Not Manage Count("
        /// </summary>
        public static string NotManageCount = "Not Manage Count(";
        
        /// <summary>
        /// "Confirm"
        /// </summary>
        public static string Confirm = "Confirm";
        
        /// <summary>
        /// "False Positives"
        /// </summary>
        public static string FalsePositives = "False Positives";
    }
}
