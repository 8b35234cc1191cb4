/*
 * Launches an executable with one argument string.
 */
namespace Antivirus.ContextMenu.Process
{
    public interface IProcess
    {
        void Start(string process, string arguments);
    }
}
