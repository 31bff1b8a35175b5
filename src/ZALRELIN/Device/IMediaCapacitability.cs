namespace ZALRELIN.Device
{
    /// <summary>
    /// Extensions take the form *.xxx.
    /// </summary>
    public interface IMediaCapacitability
    {
        /// <summary>
        /// device support file extensions ,*.xxx
        /// </summary>
        string[] SupportFileExtensions { get; }

        /// <summary>
        /// device encode parameters
        /// </summary>
        IEncodeParams EncodeParams { get; }

        /// <summary>
        /// Property name is used as spelled.
        /// </summary>
        MediaCapacitability Capacitabilities { get; }
    }
}
