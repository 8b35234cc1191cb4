namespace Dalrotia.Spotlight.Core.Ui.DefaultStyles.Converters
{
    /// <summary>
    /// Units of 1024 steps each, consecutive upward from Byte.
    /// </summary>
    public enum DataUnitType
    {
        Byte,
        KiloByte,
        MegaByte,
        GigaByte,
        TeraByte,
        PetaByte,
        ExaByte,
        ZettaByte,
        YottaByte
    }
}
