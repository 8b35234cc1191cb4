/*
 * Internal enum of three outcomes; Unknown is the zero default.
 */
namespace Dalrotia.Oxygen.Ncp
{
    internal enum MtsRecordSyncOutcome
    {
        Unknown,
        Success,
        Exception
    }
}
