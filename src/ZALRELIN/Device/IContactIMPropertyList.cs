namespace ZALRELIN.Device
{
    public interface IContactIMPropertyList : IContactNormalPropertyList<IContactIMProperty>
    {
    }
}
