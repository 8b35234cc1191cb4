using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments
{
    /// <summary>
    /// Enum values travel as numbers, so reordering or inserting members changes what stored or
    /// sent values mean.
    /// </summary>
    [Serializable]
    public enum ShredderMethod
    {
        BasicRandom1Pass,
        Gutmann35Passes,
        BeyondDoD37313Passes,
        Schneier7Passes,
        UsDoD522022MEce7Passes,
        GermanVsitr7Passes,
        NavsoP523926Rll3Passes,
        NavsoP523926Mfm3Passes,
        Afssi50203Passes,
        UsDoD522022Me3Passes,
        RussianGostP50739952Passes,
        Simulated,
        None,
        Delete,
        Ssd,
        BasicRandom,
        DoD3P,
        DoDMethod7P,
        Gutmann,
        BeyondDoD,
        Schneier,
        VsItr,
        NavsoP523926RLL,
        NavsoP523926MFM,
        Afssi,
        GOSTP50739
    }

    /// <summary>
    /// Shred request tied to a caller's session through ISessionBoundArgs.
    /// </summary>
    [Serializable]
    public class FileShredderArgs : DefaultArgs, ISessionBoundArgs
    {
        /// <summary>
        /// Session the request belongs to.
        /// </summary>
        public int SessionId { get; set; }

        /// <summary>
        /// List of full names (path + file name) or full path to folders to shred .
        /// </summary>
        public List<string> FileNames { get; set; }

        /// <summary>
        /// Deletion method
        /// </summary>
        public ShredderMethod DeletionMethod { get; set; }

        /// <summary>
        /// Defines if hidden or system files/attributes will me shredded.
        /// </summary>
        public bool DeleteHiddenItems { get; set; }
    }
}
