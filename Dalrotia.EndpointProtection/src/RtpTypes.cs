using System;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Defines possible archive scanning modes.
    /// </summary>
    public enum ArchiveScanMode
    {
        /// <summary>
        /// Scan all files in the archive.
        /// </summary>
        All,
        /// <summary>
        /// Scan default archive file types.
        /// </summary>
        Default,
        /// <summary>
        /// Scan all archives-types excluding the archive-types specified in <see cref="ArchivesSettings.ExcludedArchiveTypes"/>.
        /// </summary>
        UseExcludedArchiveTypes
    }
    /// <summary>
    /// Lists possible archive types for scanning mode.
    /// </summary>
    public enum ArchiveTypes
    {
        /// <summary>
        /// Arj type.
        /// </summary>
        Arj = 1,
        /// <summary>
        /// zip type.
        /// </summary>
        Zip = 2,
        /// <summary>
        /// gz type.
        /// </summary>
        Gz = 3,
        /// <summary>
        /// tar type.
        /// </summary>
        Tar = 5,
        /// <summary>
        /// zipsfx type.
        /// </summary>
        ZipSfx = 6,
        /// <summary>
        /// arjsfx type.
        /// </summary>
        ArjSfx = 7,
        /// <summary>
        /// uue type.
        /// </summary>
        Uue = 8,
        /// <summary>
        /// lha type.
        /// </summary>
        Lha = 9,
        /// <summary>
        /// lhasfx type.
        /// </summary>
        LhaSfx = 10,
        /// <summary>
        /// zoo type.
        /// </summary>
        Zoo = 13,
        /// <summary>
        /// mime type.
        /// </summary>
        Mime = 15,
        /// <summary>
        /// tnef type.
        /// </summary>
        Tnef = 16,
        /// <summary>
        /// lz32 type.
        /// </summary>
        Lz32 = 17,
        /// <summary>
        /// cab type.
        /// </summary>
        Cab = 18,
        /// <summary>
        /// cabsfx type.
        /// </summary>
        CabSfx = 19,
        /// <summary>
        /// rar type.
        /// </summary>
        Rar = 20,
        /// <summary>
        /// rarsfx type.
        /// </summary>
        RarSfx = 21,
        /// <summary>
        /// jar type.
        /// </summary>
        Jar = 22,
        /// <summary>
        /// binhex type.
        /// </summary>
        BinHex = 23,
        /// <summary>
        /// bz2 type.
        /// </summary>
        Bz2 = 24,
        /// <summary>
        /// ace type.
        /// </summary>
        Ace = 25,
        /// <summary>
        /// acesfx type.
        /// </summary>
        AceSfx = 26,
        /// <summary>
        /// base64 type.
        /// </summary>
        Base64 = 27,
        /// <summary>
        /// pgp type.
        /// </summary>
        Pgp = 28,
        /// <summary>
        /// mcb type.
        /// </summary>
        Mcb = 29,
        /// <summary>
        /// chm type. Microsoft Compiled HTML Help (CHM).
        /// </summary>
        Chm = 30,
        /// <summary>
        /// cpio type. Linux CPIO archives.
        /// </summary>
        Cpio = 31,
        /// <summary>
        /// rpm type. RPM Software Package Manager archive.
        /// </summary>
        Rpm = 32,
        /// <summary>
        /// nsis type. Nullsoft Scriptable Install System.
        /// </summary>
        Nsis = 33,
        /// <summary>
        /// 7zip type. 7zip archive.
        /// </summary>
        SevenZip = 34,
        /// <summary>
        /// 7zipsfx type.
        /// </summary>
        SevenZipSfx = 35,
        /// <summary>
        /// autoit type.
        /// </summary>
        AutoIt = 37,
        /// <summary>
        /// sapcar type.
        /// </summary>
        Sapcar = 38,
        /// <summary>
        /// innosetup type.
        /// </summary>
        Innosetup = 39,
        /// <summary>
        /// xar type.
        /// </summary>
        Xar = 40,
        /// <summary>
        /// bsdmbox type.
        /// </summary>
        BsdMailbox = 1000,
        /// <summary>
        /// netscapemail type.
        /// </summary>
        NetscapeMailbox = 1001,
        /// <summary>
        /// eudoramailbox type.
        /// </summary>
        EudoraMailbox = 1002,
        /// <summary>
        /// squidcache type.
        /// </summary>
        SquidCache = 1003,
        /// <summary>
        /// pegasusmbox type.
        /// </summary>
        PegasusMailbox = 1004,
        /// <summary>
        /// outlookmbox type.
        /// </summary>
        OutlookMailbox = 1005,
        /// <summary>
        /// outlookostmbox type.
        /// </summary>
        OutlookOstMailbox = 1006,
        /// <summary>
        /// thunderbirdimapmbox type.
        /// </summary>
        ThunderbirdImapMailbox = 1007,
        /// <summary>
        /// iso type. Optical disc image.
        /// </summary>
        Iso = 2000,
        /// <summary>
        /// wim type.
        /// </summary>
        Wim = 2005,
        /// <summary>
        /// embedded type.
        /// </summary>
        Embedded = 2200,
        /// <summary>
        /// perscsb type.
        /// </summary>
        PeRsc = 2201,
        /// <summary>
        /// pdf type.
        /// </summary>
        Pdf = 2202
    };
    /// <summary>
    /// Defines possible scan results.
    /// </summary>
    public enum FileScanResult
    {
        /// <summary>
        /// No malware found.
        /// </summary>
        Clean,
        /// <summary>
        /// File is infected.
        /// </summary>
        Infected,
        /// <summary>
        /// File is excluded.
        /// </summary>
        Excluded,
        /// <summary>
        /// Error while scanning file.
        /// </summary>
        Error,
        /// <summary>
        /// File is repaired.
        /// </summary>
        Repaired
    }
    /// <summary>
    /// Defines possible file scanning types.
    /// </summary>
    public enum FileScanType
    {
        /// <summary>
        /// Perform smart scan.
        /// </summary>
        Smart,
        /// <summary>
        /// Scan all files.
        /// </summary>
        AllFiles
    }
    /// <summary>
    /// Defines possible heuristics level.
    /// </summary>
    public enum HeuristicsLevel
    {
        /// <summary>
        /// These members have no explicit values, so they serialize as 0 to 3 in declaration order.
        /// Inserting a member or reordering them changes the meaning of stored numeric values.
        /// </summary>
        Off,
        Lazy,
        Normal,
        Paranoid
    }
    /// <summary>
    /// Defines possible actions to take in various detection scenarios.
    /// </summary>
    public enum ActionOnDetection
    {
        /// <summary>
        /// Value not set. 
        /// </summary>
        None,
        /// <summary>
        /// Ignore the threat that was detected.
        /// </summary>
        Ignore,
        /// <summary>
        /// IgnoreAndExclude is 2. Because the enum relies on implicit numbering, the obsolete
        /// Mitigate stays at 3 only while no member is inserted before it.
        /// </summary>
        IgnoreAndExclude,
        /// <summary>
        /// Remove threat by repair, quarantine, or delete.
        /// This value is EOL since 2024-12-31.
        /// </summary>
        [System.Obsolete("This value is EOL since 2024-12-31. It will be removed.")]
        Mitigate,
        Repair,
        Quarantine,
        Allow,
        Block
    }
}
