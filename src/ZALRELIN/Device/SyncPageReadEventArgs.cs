/*
 * Handler type for events that carry a SyncPageReadEventArgs.
 */
namespace ZALRELIN.Device
{
    public delegate void SyncPageReadHandler(object sender, SyncPageReadEventArgs e);
}
