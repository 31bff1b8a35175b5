using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IMultiAsyncTask
    {
        ICollection<IAsyncTask> Tasks { get; }
    }
}
