// Throwaway declarations of types another part writes; the lead drops this file at merge.
namespace ZALRELIN.Device
{
    public enum ConnectionStep
    {
        RequestUSBInterfacePermission
    }
}
