namespace Dalrotia.Spotlight.Core.Ui.Tiles
{
    using System;

    /// <summary>
    /// Flags: Installed | New gives 3; Default is 0, the absence of both, so test it by equality,
    /// not HasFlag.
    /// </summary>
    [Flags]
    public enum TileKind
    {
        Default = 0,

        Installed = 1 << 0,

        New = 1 << 1,

        // Names the plug-in tiles use for a tile of a feature in use.
        Standalone = Installed,
        InlineButton = Installed,
        Tracked = Installed,
        Button = Installed,

        // Name a plug-in uses for the tile of a feature not installed yet.
        Tile = Default,

        // Name the NCP plug-in's tile uses for a plain plug-in tile.
        Plugin = Default,

        // Names the VPN, password manager, identity assistant and speedup tiles use for a plain tile.
        Standard = Default,
        Main = Default,
        Static = Default,
        Feature = Default
    }
}
