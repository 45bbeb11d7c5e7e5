/*
 * Internal int-backed result codes, where success is zero and the other outcomes are nonzero.
 */
namespace CallMap
{
    internal enum enReturnCode : int
    {
        success = 0,
        timeout = 10,
        notDefined = -1,
    }
}
