/*
 * Minimal view of a process thread exposing only its numeric id.
 */
namespace Dalrotia.Spotlight.Common.Interface
{
    public interface IProcessThread
    {
        int Id { get; }
    }
}
