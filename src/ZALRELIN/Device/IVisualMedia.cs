using System.Drawing;

namespace ZALRELIN.Device
{
    /// <summary>
    /// The item whose type is image or video
    /// </summary>
    public interface IVisualMedia : IMedia, IFileMedia, IBaseMedia, IRenamableTitledObject, ITitledObject, ITimeObject, IDataItem, IMobileItemSync, IThumbnailMedia
    {
        /// <summary>
        /// Pixel size shared by images and videos.
        /// </summary>
        Size Resolution { get; }
    }
}
