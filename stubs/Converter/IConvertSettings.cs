// Stand-in for the settings interface of the licensed media converter: the format to convert to
// and the folder the output goes to.
namespace ZALRELIN.Conversion
{
    public interface IConvertSettings
    {
        ZALRELIN.Device.IEncodeParams EncodeParams { get; }

        string OutputLocation { get; set; }
    }
}
