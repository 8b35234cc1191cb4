/*
 * Culture names, which the menu tries in order: user, system, default.
 */
namespace Antivirus.ContextMenu.Culture
{
    public interface ICulture
    {
        string UserCulture { get; }
        string SystemCulture { get; }
        string DefaultCulture { get; }
    }
}
