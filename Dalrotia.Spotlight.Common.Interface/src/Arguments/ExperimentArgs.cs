/*
 * Experiment messages: ExperimentIdArgs names an experiment by Id only, while ExperimentArgs pairs
 * that Id with a Group value.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    #region ExperimentIdArgs

    [Serializable]
    public class ExperimentIdArgs : DefaultArgs
    {
        public string Id { get; set; }
    }
    #endregion ExperimentIdArgs

    #region ExperimentArgs

    [Serializable]
    public class ExperimentArgs : DefaultArgs
    {
        public string Id { get; set; }
        public string Group { get; set; }
    }

    #endregion ExperimentArgs
}
