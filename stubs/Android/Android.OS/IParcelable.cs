// Stand-in for android.os.Parcelable: an object that can ride in an Intent's extras.
namespace Android.OS
{
    public interface IParcelable
    {
    }
}
