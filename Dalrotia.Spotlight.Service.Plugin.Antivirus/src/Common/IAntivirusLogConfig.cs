/*
 * Gets and sets the error-log level and log size. Each setter returns a bool. The size is a
 * ushort, so 0 to 65535.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    public interface IAntivirusLogConfig
    {
        bool SetConfigLevel(AntivirusLogLevel level);//errorlog config

        AntivirusLogLevel GetConfigLevel();//errorlog config

        bool SetLogSize(ushort size);

        ushort GetLogSize();
    }
}
