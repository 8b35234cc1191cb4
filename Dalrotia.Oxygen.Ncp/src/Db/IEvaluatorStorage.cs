/*
 * Keeps evaluator files addressed by name and version, with lookup, save, delete and in-use
 * marking.
 */
using System.Collections.Generic;

namespace Dalrotia.Oxygen.Ncp.Db
{
    public interface IEvaluatorStorage
    {
        bool Exists(string name, int version);

        IFileStorage GetEvaluator(string name, int version);

        void SaveEvaluator(IFileStorage fileStorage);

        bool DeleteEvaluator(string name, int version);

        void MarkInUseFiles(Dictionary<string, bool> files);
    }
}
