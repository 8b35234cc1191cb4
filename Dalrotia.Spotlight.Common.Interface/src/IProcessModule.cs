/*
 * Minimal view of a process module exposing only its file name.
 */
namespace Dalrotia.Spotlight.Common.Interface
{
    public interface IProcessModule
    {
        string FileName { get; }
    }
}
