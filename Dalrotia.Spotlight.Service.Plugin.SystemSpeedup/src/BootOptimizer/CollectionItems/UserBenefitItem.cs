/*
 * Holds one benefit entry, made up of an id, its UserBenefit type, an unsigned value and a date,
 * with no behaviour of its own.
 */
using System;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems
{
    public class UserBenefitItem
    {
        public int Id { get; set; }
        public UserBenefit Type { get; set; }
        public uint Value { get; set; }
        public DateTime Date { get; set; }
    }
}
