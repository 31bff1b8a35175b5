/*
 * File media that hands out a file provider; it is unbuffered unless buffered is true.
 */
namespace ZALRELIN.Device
{
    public interface IMediaFileProvidable : IFileMedia
    {
        IFileProvider GetFileProvider(bool buffered=false);
    }
}
