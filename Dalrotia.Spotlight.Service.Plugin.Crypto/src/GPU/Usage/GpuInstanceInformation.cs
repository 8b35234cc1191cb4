/*
 * Turns a GPU engine counter instance name into a process id and, when ReportProcessImagePath is
 * set, that process's executable path. The pid comes from the instance parser. The path is fetched
 * by opening the process and calling the Win32 QueryFullProcessImageName. Every failure is logged
 * at verbose level and becomes an empty path.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.GPU.Usage
{
    [ExportEx(typeof(IGpuInstanceInformation))]
    public class GpuInstanceInformation : IGpuInstanceInformation
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<GpuInstanceInformation>();
        private readonly IGpuInstanceParser _gpuInstanceParser;

        [DllImport("Kernel32.dll")]
        private static extern bool QueryFullProcessImageName(
            [In] IntPtr hProcess,
            [In] uint dwFlags,
            [Out] StringBuilder lpExeName,
            [In, Out] ref uint lpdwSize);

        /// <summary>
        /// Off by default, which skips the process lookup and reports an empty file name.
        /// </summary>
        public bool ReportProcessImagePath { get; set; }

        public GpuInstanceInformation(IGpuInstanceParser gpuInstanceParser)
        {
            _gpuInstanceParser = gpuInstanceParser;
        }

        public Maybe<GpuInstanceInformationData> GetInformation(string gpuInstance)
        {
            // Returns None when the pid part is missing or is not an integer; an instance name
            // starting "pid_1234_luid_" yields pid 1234.
            if (!_gpuInstanceParser.GetPart(gpuInstance, GpuInstancePart.Pid).TryGetValue(out string pidStr) || !int.TryParse(pidStr, out var pid))
            {
                _logger.Verbose("Failed to get pid from gpu instance {Instance}", gpuInstance);
                return Maybe<GpuInstanceInformationData>.None;
            }

            if (!ReportProcessImagePath)
            {
                return new GpuInstanceInformationData {Pid = pid, FileName = string.Empty};
            }

            // A missing process and a failed path query both arrive here as an empty string, so
            // the pid is still returned, with FileName empty.
            var filePath = GetProcessImagePathErrorHandled(GetProcessByIdErrorHandled(pid));
            if (string.IsNullOrEmpty(filePath))
            {
                _logger.Verbose("Failed to get process information for process {Pid}", pid);
                filePath = string.Empty;
            }

            return new GpuInstanceInformationData {Pid = pid, FileName = filePath};
        }

        private Process GetProcessByIdErrorHandled(int pid)
        {
            try
            {
                return Process.GetProcessById(pid);
            }
            catch (Exception e)
            {
                _logger.Verbose("Failed to get process for id {Id}: {Msg}", pid, e.Message);
                return null;
            }
        }

        /// <summary>
        /// Takes ownership of the Process: after the null check, the finally block disposes it on
        /// every path.
        /// </summary>
        private string GetProcessImagePathErrorHandled(Process process)
        {
            if (process == null)
                return string.Empty;

            try
            {
                var buffer = new StringBuilder(1024);
                var bufferSize = (uint) (buffer.Capacity + 1);

                // Flags 0 asks for the Win32 path form, and a false result maps to an empty
                // string. Reading process.Handle can throw, for example when access is denied, and
                // the catch below handles that.
                return QueryFullProcessImageName(process.Handle, 0, buffer, ref bufferSize) ? buffer.ToString() : string.Empty;
            }
            catch (Exception e)
            {
                _logger.Verbose("Failed to get image path for id {Id}: {Msg}", process.Id, e.Message);
                return string.Empty;
            }
            finally
            {
                process.Dispose();
            }
        }
    }
}
