/*
 * Holds an engine-type enum, three engine DLL file-name constants, and an empty GetLangValues.
 */
namespace EvnoBex
{
	public static class Scanner
	{
		public enum EngineType
		{
			None,
			BWEngine,
			CWEngine,
			AWEngine
		}

		// File names
		public const string bwengine_dll = "bwengine.dll";
		public const string cwengine_dll = "cwengine.dll";
		public const string awengine_dll = "awengine.dll";

		public static void GetLangValues ()
		{
		}
	}
}
