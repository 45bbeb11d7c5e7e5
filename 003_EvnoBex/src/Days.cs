namespace EvnoBex
{
    public class Days
    {
        // Placeholder until the language loader lands.
        public static void GetItem(ref string item) { }
    }
}
