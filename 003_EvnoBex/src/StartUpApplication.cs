namespace EvnoBex
{
    /// <summary>
    /// Text table of the start-up code: the name that GU logs under.
    /// </summary>
    public class StartUpApplication
    {
        public static string AppName = "Cortex StartUp";
    }
}
