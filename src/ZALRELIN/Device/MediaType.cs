using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Bits, so a capability can list several types (PageDocument | Document). Photo and picture
    /// name the Image bit, movie the Video bit and music the Audio bit: iOS photo records set the
    /// lower-case names, while the transfer tasks test those same items against Image, Photo and
    /// Video.
    /// </summary>
    [Flags]
    public enum MediaType
    {
        Audio = 0x01,
        Video = 0x02,
        Image = 0x04,
        Document = 0x08,
        PageDocument = 0x10,
        Table = 0x20,
        Link = 0x40,
        Photo = Image,
        picture = Image,
        movie = Video,
        music = Audio,
    }
}
