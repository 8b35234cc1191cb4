/*
 * Retired stage that evaluates as inactive every time and refuses all operations. Its Name still
 * matches entries stored under that name, so the lookup of the last stored stage can resolve to
 * it.
 */
using Dalrotia.Spotlight.Common.Interface.Staging;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages
{
    [ExportEx(typeof(IStage), IfAlreadyExported.AppendNotKeyed)]
    internal class DeprecatedOldBackgroundScanNotificationsStage : IStage
    {
        public string Name => "BackgroundScanNotificationsStage";

        public State Evaluate() => State.GetInactive();

        public bool Allows(StagingOperation operation, State state)
        {
            return false;
        }
    }
}
