/*
 * File media tagged with its MediaCategoryType.
 */
namespace ZALRELIN.Device
{
    public interface IMedia : IFileMedia
    {
         MediaCategoryType Category { get; }
    }
}
