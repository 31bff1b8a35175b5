/*
 * Options for a factory reset, holding only Default, value 0.
 */
namespace ZALRELIN.Device
{
    public enum RestoreFactoryOptions
    {
        Default = 0,
    }
}
