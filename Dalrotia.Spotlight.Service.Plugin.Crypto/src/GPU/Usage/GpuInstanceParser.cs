/*
 * Pulls one field out of a GPU engine instance name using a pattern with six capture groups,
 * indexed by GpuInstancePart.
 */
using System.Text.RegularExpressions;
using Dalrotia.Functional;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.GPU.Usage
{
    [ExportEx(typeof(IGpuInstanceParser))]
    public class GpuInstanceParser : IGpuInstanceParser
    {
        private readonly Regex _gpuInstanceRegex = new Regex(@"pid_([0-9]+)_luid_(0x[a-zA-Z0-9]+)_(0x[a-zA-Z0-9]+)_phys_([0-9]+)_eng_([0-9]+)_([a-zA-Z0-9_]+)");

        public Maybe<string> GetPart(string gpuInstance, GpuInstancePart part)
        {
            var match = _gpuInstanceRegex.Match(gpuInstance);
            // A part is returned only when the group count equals Last, which is 7: the whole
            // match plus six captures.
            return match.Groups.Count == (int) GpuInstancePart.Last ? match.Groups[(int) part].Value : Maybe<string>.None;
        }
    }
}
