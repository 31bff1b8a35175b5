namespace ZALRELIN.Device.Android.Serialization
{
    /// <summary>
    /// A sound on the phone: its id in the phone's media store, its length in seconds, category
    /// and tags.
    /// </summary>
    public class PlayableMediaRecord : FileMediaRecord
    {
        public long Id { get; set; }

        public double Duration { get; set; }

        public MediaCategoryType Category { get; set; }

        public string Artist { get; set; }

        public string Album { get; set; }

        public string Genre { get; set; }

        public int Year { get; set; }
    }
}
