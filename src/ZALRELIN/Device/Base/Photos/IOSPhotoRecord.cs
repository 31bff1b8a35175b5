using System;
using System.Drawing;

namespace ZALRELIN.Device.Base.Photos
{
    /// <summary>
    /// One asset of Photos.sqlite. The times are seconds since 2001-01-01 as stored; path is
    /// relative to the phone's Media folder.
    /// </summary>
    public class IOSPhotoRecord : DataRecord
    {
        public int id;
        public string uid;
        public string title;
        public string syntitle;
        public string filename;
        public string originalfilename;
        public string path;
        public string extension;
        public string mimetype;
        public string master_fingerprint;
        public string burstuid;
        public string LivePhotoPath;
        public string LivePhotoName;
        public StoreMedium storeMedium;
        public MediaType mediaType;
        public MediaAttributes attrs;
        public IOSPhotoStates state;
        public double addeddbTime;
        public double datecreated;
        public double datemodified;
        public double duration;
        public double latitude;
        public double longitude;
        public long filesize;
        public int thumbnailindex;
        public Size resolution;
    }
}
