/*
 * Holds the English default texts for the AVC to AVI converter's error messages, button and
 * checkbox labels, dialog titles and form captions as public static string fields. GetLangValues
 * passes all 23 fields, each once, by reference to Days.GetItem, so that call can overwrite any of
 * them in place. Code that reads a field before GetLangValues runs gets the literal written here.
 * Code that reads it afterwards gets whatever Days.GetItem left in the field.
 */
using System;

namespace EvnoBex
{
	public class AVCToAVIConverterApplication
	{
		// Error message for encoder
		public static string ChosenEncoderprobablyFailedApplicationWillBeTerminated = "Chosen Encoder Has Failed, Application Will Be Terminated";

		// Error title for encoder errors
		public static string ConvertionHasFailed = "Conversion  Has Failed";

		// Exception messages (from parser)
		public static string Fileismissing = "Source file is missing";
		/// <summary>
		/// Fileismissing above holds different text from CortexPlayerApplication.Fileismissing. The
		/// two are distinct static fields, so a value set through one class's GetLangValues does
		/// not reach the other.
		/// </summary>
		public static string Fileiscorrupted = "File is corrupted";

		// Labels buttons, checkbox
		public static string Convert = "Convert";
		public static string Abort = "Abort";
		public static string IncludeOverlay = "Include Overlay";
		public static string IncludeROI = "Include ROI";
		public static string FrameRate = "Frame Rate:";

		// Open Dialog
		public static string BrowseforDestinationfile = "Browse for destination file";

		// Exception messages
		public static string BrowseforAVCfile = "Browse for AVC file";
		public static string Wrongfile = "Wrong file";
		public static string WrongSourcefile = "Wrong Source file";
		public static string WrongDestinationfile = "Wrong Destination file";
		public static string Sourcefilemissing = "Source file missing";
		public static string PleaseenteraSourcefile = "Please enter a Source file";
		public static string Pleasechooseanewfilename = "Please choose a new file name";
		public static string Fileisbusy = "File is busy...";
		public static string Pleasetryaninafewseconds = "Please try again in a few seconds";

		// Action taken to start conversion
		public static string CompressionType = "Compression Type...";
		public static string ItisrecommendedthatyouchooseFullFramesasthecompressortyeinthenextscreen = "It is recommended that you choose Full Frames as the compressor type in the next screen.";

		// Forms captions
		public static string AVCToAVIConverter = "AVC To AVI Converter";
		public static string ConvertionCriterias = "Conversion  Criteria";



		/// <remarks>
		/// Loads the string values
		/// </remarks>
		public static void GetLangValues ()
		{
			// Each call hands Days.GetItem a reference to exactly one field, so whatever it
			// assigns replaces that field's text. A field added to this class keeps its English
			// default unless a matching call is added here. A second run passes the already
			// replaced values, not the literals above.
			Days.GetItem(ref ChosenEncoderprobablyFailedApplicationWillBeTerminated);
			Days.GetItem(ref ConvertionHasFailed);
			Days.GetItem(ref Fileismissing);
			Days.GetItem(ref Fileiscorrupted);
			Days.GetItem(ref Convert);
			Days.GetItem(ref Abort);
			Days.GetItem(ref IncludeOverlay);
			Days.GetItem(ref IncludeROI);
			Days.GetItem(ref FrameRate);
			Days.GetItem(ref BrowseforDestinationfile);
			Days.GetItem(ref BrowseforAVCfile);
			Days.GetItem(ref Wrongfile);
			Days.GetItem(ref WrongSourcefile);
			Days.GetItem(ref WrongDestinationfile);
			Days.GetItem(ref Sourcefilemissing);
			Days.GetItem(ref PleaseenteraSourcefile);
			Days.GetItem(ref Pleasechooseanewfilename);
			Days.GetItem(ref Fileisbusy);
			Days.GetItem(ref Pleasetryaninafewseconds);
			Days.GetItem(ref CompressionType);
			Days.GetItem(ref ItisrecommendedthatyouchooseFullFramesasthecompressortyeinthenextscreen);
			Days.GetItem(ref AVCToAVIConverter);
			Days.GetItem(ref ConvertionCriterias);
		}
	}
}
