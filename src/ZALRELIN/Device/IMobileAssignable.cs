namespace ZALRELIN.Device
{
    /// <summary>
    /// An item that takes the values of another item of its kind, as a transfer copies one
    /// phone's item onto the other's.
    /// </summary>
    public interface IMobileAssignable
    {
        void Assign(object source);
    }
}
