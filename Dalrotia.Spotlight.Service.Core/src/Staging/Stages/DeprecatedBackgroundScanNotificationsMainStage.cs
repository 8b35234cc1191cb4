/*
 * Keeps a retired stage registered so it keeps its place in the stage order. It always evaluates
 * as inactive and allows no operation, and its Name is what stored entries are matched against.
 */
using Dalrotia.Spotlight.Common.Interface.Staging;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages
{
    [ExportEx(typeof(IStage), IfAlreadyExported.AppendNotKeyed)]
    internal class DeprecatedBackgroundScanNotificationsMainStage : IStage
    {
        public string Name => "BackgroundScanNotificationsMainStage";

        public State Evaluate() => State.GetInactive();

        public bool Allows(StagingOperation operation, State state)
        {
            return false;
        }
    }
}
