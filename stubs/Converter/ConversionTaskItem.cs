// Stand-in for one job of the licensed (native) media converter. It does not transcode: it copies
// the input, a local file or a file read from a device, into OutputLocation under the input's name
// with the extension of the format asked for (EncodeParams.FormatExt), so the output is the input's
// bytes under the new name.
using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN.Conversion
{
    public class ConversionTaskItem : AsyncTask
    {
        private readonly string inputFileName;
        private readonly IFileProvider input;

        public ConversionTaskItem(string inputFileName, IConvertSettings settings)
            : this(null, inputFileName, settings)
        {
            this.inputFileName = inputFileName;
        }

        public ConversionTaskItem(IFileProvider input, string fileName, IConvertSettings settings)
        {
            this.input = input;
            string ext = settings.EncodeParams != null ? settings.EncodeParams.FormatExt : null;
            string name = string.IsNullOrEmpty(ext) ? Path.GetFileName(fileName) : Path.ChangeExtension(Path.GetFileName(fileName), ext);
            OutputFileName = Path.Combine(settings.OutputLocation ?? string.Empty, name);
        }

        /// <summary>
        /// Where the output goes; known before the job runs.
        /// </summary>
        public string OutputFileName { get; private set; }

        protected override bool OnWork(object workUserState)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(OutputFileName)));
            using (Stream source = input != null ? input.OpenRead() : File.OpenRead(inputFileName))
            using (Stream dest = File.Create(OutputFileName))
                source.CopyTo(dest);
            return true;
        }
    }
}
