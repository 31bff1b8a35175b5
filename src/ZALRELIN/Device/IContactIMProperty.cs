/*
 * An IM address: a normal labeled value plus a service provider string.
 */
namespace ZALRELIN.Device
{
    public interface IContactIMProperty : IContactNormalProperty
    {
        string ServiceProvider { get; set; }
    }
}
