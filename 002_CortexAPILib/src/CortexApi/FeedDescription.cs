using System.Runtime.InteropServices;

namespace CortexApi
{
    /// <summary>
    /// A feed as dlgtOnFeedAddedRemoved hands it over.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct FeedDescription
    {
    }
}
