/*
 * Reads a definition file by name as text, optionally with an Encoding, or as raw bytes.
 */
using System.Text;

namespace Dalrotia.Spotlight.Common.Interface.Definitions
{
    public interface IDefinitionFile
    {
        string ReadText(string fileName);

        string ReadText(string fileName, Encoding encoding);

        byte[] ReadBinary(string fileName);
    }
}
