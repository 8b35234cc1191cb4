namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetMissingPatches
{
    /// <summary>
    /// Category of a missing patch. 0, a reply without category, is none of the named ones.
    /// </summary>
    public enum PatchCategory
    {
        OPTIONAL = 1
    }
}
