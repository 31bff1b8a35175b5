/*
 * Kind of a chat attachment, as exclusive codes from Unknown 0 to TransferMoney 16. Unknown is
 * zero, so an unset value reads as unknown.
 */
namespace ZALRELIN.Device
{
    public enum WeChatAttachmentType
    {
        Unknown = 0,
        Normal = 1,
        Image = 2,
        Video = 3,
        Gif = 4,
        ContactCard = 5,
        Location = 6,
        RealtimeLocation = 7,
        File = 8,
        RedPack = 9,
        PublicNews = 10,
        Notice = 11,
        VideoMsg = 12,
        AudioMsg = 13,
        ForwardVideo = 14,
        ForwardPublicNews = 15,
        TransferMoney = 16
    }
}
