/*
 * A migration step exposing a single parameterless Run method.
 */
namespace Dalrotia.Spotlight.Common.Interface
{
    public interface IStartupMigration
    {
        void Run();
    }
}
