/*
 * Install check that decides whether the menu is shown.
 */
namespace Antivirus.ContextMenu.Epp
{
    public interface IEpp
    {
        bool IsEppInstalled { get; }
    }
}
