/*
 * Stores the bridge file, checks version compatibility and marks which stored files are in use.
 */
using System.Collections.Generic;

namespace Dalrotia.Oxygen.Ncp.Db
{
    public interface IBridgeStorage
    {
        bool IsCompatibleBridgePresent(int version);

        IFileStorage GetBridge();
        void SaveBridge(IFileStorage fileStorage);
        void MarkInUseFiles(Dictionary<string, bool> files);
    }
}
