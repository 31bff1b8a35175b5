// Stand-in for the settings class of the licensed media converter, made from the destination's
// encode parameters.
using ZALRELIN.Device;

namespace ZALRELIN.Conversion
{
    public class ConvertSettings : IConvertSettings
    {
        public ConvertSettings(IEncodeParams encodeParams)
        {
            EncodeParams = encodeParams;
        }

        public IEncodeParams EncodeParams { get; private set; }

        public string OutputLocation { get; set; }
    }
}
