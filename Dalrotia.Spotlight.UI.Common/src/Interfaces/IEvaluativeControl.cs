/*
 * Exposes the width of a control's evaluative content as a double.
 */
namespace Dalrotia.Spotlight.UI.Common.Interfaces
{
    public interface IEvaluativeControl
    {
        double EvaluativeContentWidth { get; }
    }
}
