/*
 * Holds report captions, such as period names, column headings and totals, as static strings with
 * English defaults. GetLangValues passes each one by ref to Days.GetItem so the text can be
 * replaced in place.
 */
namespace EvnoBex
{
    public class ReporterScheduler
    {
        public static string TextHourly = "Hourly";
        public static string TextDaily = "Daily";
        public static string TextMonthly = "Monthly";
        public static string TextReportGenerated = "Report Generated";
        public static string TextTotalPages = "Total Pages";
        public static string TextReportName = "Report Name";
        public static string TextCameras = "Cameras";
        public static string TextDates = "Dates";
        public static string TextFrom = "From";
        public static string TextTo = "To";
        public static string TextResolution = "Resolution";
        /// <summary>
        /// One combined heading, separate from TextDates and TextResolution, and replaced by its
        /// own call.
        /// </summary>
        public static string TextDR = "Dates / Resolution";
        public static string TextTotal = "Total";
        public static string TextSubTotal = "Sub Total";
        public static string TextTraffic = "In Traffic";
        public static string TextLegend = "Legend";





        /// <summary>
        /// Each of the sixteen fields is passed exactly once. A field GetItem leaves untouched
        /// keeps its English initializer, and calling the method again passes in the already
        /// replaced values.
        /// </summary>
        public static void GetLangValues()
        {

            Days.GetItem(ref TextHourly); Days.GetItem(ref TextDaily); Days.GetItem(ref TextMonthly); Days.GetItem(ref TextReportGenerated);
            Days.GetItem(ref TextTotalPages); Days.GetItem(ref TextReportName); Days.GetItem(ref TextCameras); Days.GetItem(ref TextDates);
            Days.GetItem(ref TextFrom); Days.GetItem(ref TextTo); Days.GetItem(ref TextResolution); Days.GetItem(ref TextDR); Days.GetItem(ref TextTotal);
            Days.GetItem(ref TextSubTotal); Days.GetItem(ref TextTraffic); Days.GetItem(ref TextLegend);




        }

    }
}
