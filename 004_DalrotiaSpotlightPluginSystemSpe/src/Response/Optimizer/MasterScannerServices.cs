namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer
{
    /// <summary>
    /// Numbering starts at 1, so a zero value matches none of these types.
    /// </summary>
    public enum ResultItemType
    {
        File = 1,
        Registry = 2,
        DbEntry = 3,
        Startup = 4
    }
    
    public enum ResultItemBackend
    {
        /// <summary>
        /// Numeric values are not aligned with ResultItemType values for similar names.
        /// </summary>
        None = 0,
        Junk = 1,
        Registry = 2,
        Privacy = 3,
        Startup = 4,
        DuplicateFiles = 5
    }
}
