/*
 * Kind of contact, with three codes: Genreal 0, Public 1 or Room 2.
 */
namespace ZALRELIN.Device
{
    public enum WechatContactType
    {
       Genreal = 0,
       Public = 1,
       Room = 2,
    }
}
