/*
 * A name, value and data-type triple, all strings; the empty constructor lets properties be set
 * afterwards, and the other constructor fills all three at once.
 */
namespace Dalrotia.Oxygen.Ncp.Commands
{
    public sealed class OperationParameter
    {
        public OperationParameter()
        {
        }

        public OperationParameter(string name, string value, string dataType)
        {
            Name = name;
            Value = value;
            DataType = dataType;
        }

        public string Name { get; set; }

        public string Value { get; set; }

        public string DataType { get; set; }
    }
}
