namespace ZALRELIN.Device
{
    /// <summary>
    /// Connect steps that are not task steps (TaskStep), as reported through ConnectStepChanged.
    /// </summary>
    public enum ConnectionStep
    {
        None = 0,
        InstallDriverGuard,
        InstallDriverGuardFinished,
        ConnectDriverGuardFinished,
        RequestUSBInterfacePermission,
    }
}
