/*
 * Holds a record sync outcome and an optional exception, both fixed at construction.
 */
namespace Dalrotia.Oxygen.Ncp
{
	internal sealed class MtsRecordSyncResult
	{
		public MtsRecordSyncResult(MtsRecordSyncOutcome outcome, System.Exception exception = null)
		{
			Outcome = outcome;
			// Stays null when the caller passes no exception.
			Exception = exception;
		}

		public MtsRecordSyncOutcome Outcome { get; }
		public System.Exception Exception { get; }
	}
}
