namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner
{
    /// <summary>
    /// Values are fixed numbers, not a dense sequence; gaps such as 4, 11, 12, 14 and 36 are
    /// unused, so new members must not reuse them by accident.
    /// </summary>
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

        /// <summary>
        /// Mailbox and cache formats sit from 1000 up, kept apart from plain archive formats.
        /// </summary>
        BsdMailbox = 1000,
        NetscapeMailbox = 1001,
        EudoraMailbox = 1002,
        SquidCache = 1003,
        PegasusMailbox = 1004,
        OutlookMailbox = 1005,
        OutlookOstMailbox = 1006,
        ThunderbirdImapMailbox = 1007,

        /// <summary>
        /// Disk image formats sit from 2000 up.
        /// </summary>
        Iso = 2000,
        Wim = 2005,

        /// <summary>
        /// Embedded, resource and document containers sit from 2200 up.
        /// </summary>
        Embedded = 2200,
        PeRsc = 2201,
        Pdf = 2202,
        EmlArchive = 3000,
        FypArchive,
        ThmArchive,
        PstArchive,
        MboxArchive,
        WabArchive,
        DbxArchive,
        MsgArchive,
        BinArchive,
        VhdArchive,
        ARCHIVE_TYPE_MAIL_UUE,
        ARCHIVE_TYPE_MAIL_MIME,
        ARCHIVE_TYPE_MAIL_PLAIN,
        ARCHIVE_TYPE_MAIL_PST,
        ARCHIVE_TYPE_MAIL_MBX,
        ARCHIVE_TYPE_MAIL_MSG,
        ARCHIVE_TYPE_MAIL_EMLX,
        ARCHIVE_TYPE_MAIL_OLM,
        ARCHIVE_TYPE_CDIMAGE_ISO,
        ARCHIVE_TYPE_CDIMAGE_UDF
    }
}
