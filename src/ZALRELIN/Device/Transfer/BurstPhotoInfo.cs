namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// One burst of photos: the file name its shots are named after and the number of shots
    /// named so far.
    /// </summary>
    internal class BurstPhotoInfo
    {
        public string fileName;
        public int index;
    }
}
