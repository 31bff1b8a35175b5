// Stand-in for Android.Runtime.JniHandleOwnership: who owns a JNI handle passed to GetObject.
namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0
    }
}
