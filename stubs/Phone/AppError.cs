using System;

namespace Phone
{
    /// <summary>
    /// A request the app refuses; it is answered as an iq error with this code and text.
    /// </summary>
    public class AppError : Exception
    {
        public AppError(int code, string text)
            : base(text)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }
}
