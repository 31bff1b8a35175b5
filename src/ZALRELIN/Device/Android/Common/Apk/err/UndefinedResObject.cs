/*
 * A narrower AndrolibException whose constructors pass any message and cause through unchanged, so
 * catching AndrolibException also catches it.
 */
using System;

namespace ZALRELIN.Device.Android.Common.Apk.err {
  public class UndefinedResObject : AndrolibException {

    public UndefinedResObject(string message, Exception cause) : base(message, cause) {
    }

    public UndefinedResObject(string message) : base(message) { 
    }

    public UndefinedResObject() : base() { 
    }
  } 
}
