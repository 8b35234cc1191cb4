/*
 * Data-contract experiment record serialized under the names experiment, group, payload and
 * status; equality compares all four strings.
 */
namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using System.Runtime.Serialization;

    [DataContract]
    public class Experiment
    {
        [DataMember(Name = "experiment")]
        public string Id { get; set; }

        [DataMember(Name = "group")]
        public string Group { get; set; }

        [DataMember(Name = "payload")]
        public string Payload { get; set; }

        [DataMember(Name = "status")]
        public string Status { get; set; }

        public override bool Equals(object obj)
        {
            bool equal = false;

            var experiment = obj as Experiment;
            if (experiment != null)
            {
                equal = this.Id == experiment.Id &&
                        this.Group == experiment.Group &&
                        this.Payload == experiment.Payload &&
                        this.Status == experiment.Status;
            }

            return equal;
        }

        public override int GetHashCode()
        {
            // Every instance hashes to the same value, which stays consistent with Equals however
            // the settable fields change; hashed collections then fall back to Equals for every
            // comparison.
            return 1;
        }
    }
}
