namespace Dalrotia.Spotlight.Common.Utils.Worker
{
    public interface IWorkerProcessFactory
    {
        IWorkerProcess Create(string parameters);
    }
}
