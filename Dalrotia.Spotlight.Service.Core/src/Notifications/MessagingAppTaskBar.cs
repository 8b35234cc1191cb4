using System.IO;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    [ExportEx(typeof(IManagedService))]
    public sealed class MessagingAppTaskBar : IStartable
    {
        private readonly IRegistry _registry;

        public MessagingAppTaskBar(IRegistry registry)
        {
            _registry = registry;
        }

        /// <summary>
        /// Writes an empty value of kind None under the messaging UI's application key. The final
        /// false argument is passed through as given.
        /// </summary>
        public void Start()
        {
               //This is needed to bring Spotlight on the front if it is already running and a notification is about to be displayed
               var key = Path.Combine("HKEY_CLASSES_ROOT", "Applications", ProductDefinitions.MessagingUiFileName);
               _registry.SetValue(key, "NoStartPage", new byte[] { }, Microsoft.Win32.RegistryValueKind.None, false);
            
        }
    }
}
