namespace ZALRELIN.Net
{
    /// <summary>
    /// A file sent with a request as a form upload; the value is the file's path.
    /// </summary>
    public class RequestFileParameter : RequestParameter
    {
        public RequestFileParameter(string name, string fileName)
            : base(name, fileName)
        {
        }
    }
}
