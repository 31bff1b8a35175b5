/*
 * File media that hands out a file consumer; it is unbuffered unless buffered is true.
 */
namespace ZALRELIN.Device
{
    public interface IMediaFileConsumable : IFileMedia
    {
        IFileConsumer GetFileConsumer(bool buffered=false);
    }
}
