/*
 * Stores versioned resource files with lookup, save, delete and in-use marking.
 */
using System.Collections.Generic;

namespace Dalrotia.Oxygen.Ncp.Db
{
    public interface IResourceStorage
    {

        bool Exists(string messageId, int version);

        /// <summary>
        /// GetResource alone also takes a campaign id.
        /// </summary>
        IFileStorage GetResource(string campaignId, string messageId, int version);

        void SaveResource(IFileStorage fileStorage);

        bool DeleteResource(string name, int version);

        void MarkInUseFiles(Dictionary<string, bool> files);
    }
}
