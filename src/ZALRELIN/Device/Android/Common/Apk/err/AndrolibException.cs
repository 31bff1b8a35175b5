/*
 * Base exception for the Apk error classes, forwarding an optional message and inner cause to
 * Exception.
 */
using System;

namespace ZALRELIN.Device.Android.Common.Apk.err {
  public class AndrolibException : Exception {
    
    public AndrolibException() { 
    }

    public AndrolibException(string message) : base(message) { 
    }

    public AndrolibException(string message, Exception cause) : base(message, cause) { 
    }
  }
}
