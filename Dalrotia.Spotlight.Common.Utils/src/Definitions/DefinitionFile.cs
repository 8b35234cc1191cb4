using System.IO;
using System.Text;
using Dalrotia.Spotlight.Common.Interface.Definitions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Definitions
{
    /// <summary>
    /// Reads the definition files (*.sdf) that ship beside the programs, as they are on disk.
    /// </summary>
    [ExportEx(typeof(IDefinitionFile))]
    public class DefinitionFile : IDefinitionFile
    {
        public string ReadText(string fileName)
        {
            return File.ReadAllText(fileName);
        }

        public string ReadText(string fileName, Encoding encoding)
        {
            return File.ReadAllText(fileName, encoding);
        }

        public byte[] ReadBinary(string fileName)
        {
            return File.ReadAllBytes(fileName);
        }
    }
}
