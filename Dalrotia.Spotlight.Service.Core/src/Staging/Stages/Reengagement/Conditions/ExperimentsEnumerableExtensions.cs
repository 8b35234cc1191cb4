/*
 * Adds case-insensitive membership checks over a sequence of Experiment objects, comparing each
 * item's Id with an ordinal ignore-case match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Reengagement.Conditions
{
    internal static class ExperimentsEnumerableExtensions
    {
        public static bool Contains(this IEnumerable<Experiment> experiments, string id)
        {
            return experiments.Any(x => x.Id.Equals(id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// True only when none of the given ids is present; an empty ids array yields true, because
        /// All over no elements is true.
        /// </summary>
        public static bool DoesNotContain(this IEnumerable<Experiment> experiments, params string[] ids)
        {
            return ids.All(id => !experiments.Contains(id));
        }
    }
}
