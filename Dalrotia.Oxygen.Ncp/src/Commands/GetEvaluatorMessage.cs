/*
 * Asks for an evaluator by EvaluatorName and an integer EvaluatorVersion; ReturnType is
 * IFileStorage, and the constructor stamps the fixed MessageId into Id.
 */
using System;
using Dalrotia.Oxygen.Ncp.Db;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class GetEvaluatorMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{6AB707A9-4069-4DA0-A8E9-7B8515CC5844}");

        public static Type ReturnType => typeof(IFileStorage);

        public GetEvaluatorMessage()
        {
            Id = MessageId;
        }

        public string EvaluatorName { get; set; }
        public int EvaluatorVersion { get; set; }
    }
}
