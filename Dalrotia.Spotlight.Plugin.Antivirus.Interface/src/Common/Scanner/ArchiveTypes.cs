/*
 * Numeric codes for archive and container formats, grouped in bands: values below 100 for archive
 * formats, the 1000s for mailboxes and a cache, the 2000s for disk images and embedded content,
 * and the 3000s for the service's own names. The codes are not contiguous; 4, 11, 12 and 36, for
 * example, belong to no member.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner
{
    public enum ArchiveTypes
    {
        Arj = 1,
        Zip = 2,
        Gz = 3,
        Tar = 5,
        ZipSfx = 6,
        ArjSfx = 7,
        Uue = 8,
        Lha = 9,
        LhaSfx = 10,
        Zoo = 13,
        Mime = 15,
        Tnef = 16,
        Lz32 = 17,
        Cab = 18,
        CabSfx = 19,
        Rar = 20,
        RarSfx = 21,
        Jar = 22,
        BinHex = 23,
        Bz2 = 24,
        Ace = 25,
        AceSfx = 26,
        Base64 = 27,
        Pgp = 28,
        Mcb = 29,
        Chm = 30,
        Cpio = 31,
        Rpm = 32,
        Nsis = 33,

        SevenZip = 34,
        SevenZipSfx = 35,

        AutoIt = 37,

        Sapcar = 38,

        Innosetup = 39,

        Xar = 40,

        BsdMailbox = 1000,
        NetscapeMailbox = 1001,
        EudoraMailbox = 1002,
        SquidCache = 1003,
        PegasusMailbox = 1004,
        OutlookMailbox = 1005,
        OutlookOstMailbox = 1006,
        ThunderbirdImapMailbox = 1007,

        Iso = 2000,
        Wim = 2005,

        Embedded = 2200,
        PeRsc = 2201,
        Pdf = 2202,
        // The service names mailbox and disk image kinds in two ways (scan configuration and scan
        // settings); a name for a kind the engine declares above is that kind, the rest keep
        // numbers of their own.
        EmlArchive = 3000,
        FypArchive = 3001,
        ThmArchive = 3002,
        /// <summary>
        /// An alias such as PstArchive shares the value of the engine member, so ToString on 1005
        /// may yield either name, and a switch cannot list both as case labels.
        /// </summary>
        PstArchive = OutlookMailbox,
        MboxArchive = BsdMailbox,
        WabArchive = 3005,
        DbxArchive = 3006,
        MsgArchive = 3007,
        BinArchive = 3008,
        VhdArchive = 3009,
        /// <summary>
        /// Each name here holds its own 3000-range slot unless it aliases an engine kind, which
        /// leaves 3010, 3011, 3013, 3015 and 3018 without a member.
        /// </summary>
        ARCHIVE_TYPE_MAIL_UUE = Uue,
        ARCHIVE_TYPE_MAIL_MIME = Mime,
        ARCHIVE_TYPE_MAIL_PLAIN = 3012,
        ARCHIVE_TYPE_MAIL_PST = OutlookMailbox,
        ARCHIVE_TYPE_MAIL_MBX = 3014,
        ARCHIVE_TYPE_MAIL_MSG = MsgArchive,
        ARCHIVE_TYPE_MAIL_EMLX = 3016,
        ARCHIVE_TYPE_MAIL_OLM = 3017,
        ARCHIVE_TYPE_CDIMAGE_ISO = Iso,
        ARCHIVE_TYPE_CDIMAGE_UDF = 3019
    }
}
