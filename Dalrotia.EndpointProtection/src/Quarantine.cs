using System;
using System.Collections.Generic;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Quarantine of the endpoint protection service.
    /// Each member is one call to the service, sent through the messenger (an EppClient, or a
    /// MessageRecorder for elevated calls).
    /// </summary>
    public class Quarantine : Proxy<IQuarantine>, IQuarantine
    {
        public Quarantine(IMessenger messenger) : base(messenger)
        {
        }

        public void CopyToQuarantine(string filePath, string malware, QuaType type, string engineVersion, string vdfVersion) => Call(nameof(CopyToQuarantine), filePath, malware, type, engineVersion, vdfVersion);
        public void MigrateToQuarantine(string originalFilePath, string currentFilePath, string malware) => Call(nameof(MigrateToQuarantine), originalFilePath, currentFilePath, malware);
        public void RestoreFromQuarantine(string item, bool addToExclusionList = true) => Call(nameof(RestoreFromQuarantine), item, addToExclusionList);
        public void RestoreFromQuarantineToPath(string item, string destinationPath, bool addToExclusionList = true) => Call(nameof(RestoreFromQuarantineToPath), item, destinationPath, addToExclusionList);
        public void DeleteFromQuarantine(string item) => Call(nameof(DeleteFromQuarantine), item);
        public List<QuarantineItem> GetItems() => Call<List<QuarantineItem>>(nameof(GetItems));
        public event EventHandler<QuarantineItem> OnItemAdded { add => Subscribe(nameof(OnItemAdded), value); remove => Unsubscribe(nameof(OnItemAdded), value); }
        public event EventHandler<String> OnItemRemoved { add => Subscribe(nameof(OnItemRemoved), value); remove => Unsubscribe(nameof(OnItemRemoved), value); }
    }
}
