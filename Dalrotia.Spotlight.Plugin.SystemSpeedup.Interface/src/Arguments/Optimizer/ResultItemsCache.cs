/*
 * Defines which result categories a query asks for, and the serializable argument that carries
 * that choice.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer
{
    public enum CategoriesSubset
    {
        All = 0,
        /// <summary>
        /// Selects which subset of result categories is returned.
        /// </summary>
        Free = 1,
        Paid = 2,
        None = 3,
        NotLicenseProtected = 4,
        ZeroTimeCallTime = 5,
        /// <summary>
        /// Full, FreeOnly and PaidOnly are aliases for 0, 1 and 2, so ToString may return either
        /// name for those values.
        /// </summary>
        Full = All,
        FreeOnly = Free,
        PaidOnly = Paid
    }

    [Serializable]
    public class QueryCategoriesArgs : DefaultArgs
    {
        public CategoriesSubset Subset { get; set; }
    }
}
