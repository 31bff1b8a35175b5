/*
 * Holds the device's ringtones and creates new ones with unique ids and default paths.
 * RingtoneManager fills the list on load and reads TotalSize for its statistics.
 */
using ZALRELIN.Device.Android.Serialization;
using ZALRELIN.Device;
using ZALRELIN.Common;
using System.IO;

namespace ZALRELIN.Device.Android
{
    class RingtoneList : ObjectKeyMediaList<Ringtone, IRingtone>, IRingtoneList
    {
        private const string ringTonesFolder = "Ringtones";

        private RingtoneManager owner;
        /// <summary>
        /// Highest id seen so far. It persists between Add calls and only ever grows.
        /// </summary>
        private long maxId;

        internal RingtoneList(RingtoneManager owner)
        {
            this.owner = owner;
        }

        public IRingtone Add(string destFileName)
        {
            return Add(destFileName, MediaCategoryType.Music);
        }

        public IRingtone Add(string destFileName, MediaCategoryType category)
        {

            string pathName;
            // A bare file name goes under the Ringtones folder of the SD card transfer root, so
            // "song.mp3" becomes <root>/Ringtones/song.mp3. A name that already has a directory is
            // used after the same character replacement.
            if (string.IsNullOrEmpty(System.IO.UnixPath.GetDirectoryName(destFileName)))
            {
                pathName = System.IO.UnixPath.Combine(
                    owner.Device.SDCardRootTransfer,
                    System.IO.UnixPath.Combine(RingtoneList.ringTonesFolder, PathUtils.ReplaceFileNameInvalidChars(destFileName)));
            }
            else
            {
                pathName = PathUtils.ReplaceFileNameInvalidChars(destFileName);
            }
            // A new id is one above every id in the list, loaded ones too. The category argument
            // is ignored, and UnKnown is always stored.
            foreach (Ringtone item in this)
                maxId = System.Math.Max(maxId, System.Convert.ToInt64(item.Id));
            // Example: with items of ids 3 and 7 and maxId 0, the new tone gets id 8. A null Id
            // converts to 0, so it never raises the maximum.
            Ringtone ringtone = new Ringtone(owner, ++maxId, pathName,
                MediaCategoryType.UnKnown
                );
            this.Add(ringtone);
            return ringtone;
        }

        /// <summary>
        /// Sums Size over every item in the list, including tones cached on this computer.
        /// </summary>
        public long TotalSize
        {
            get
            {
                long r = 0;
                foreach (IRingtone ringtone in this)
                {
                    r += ((IBaseMedia)ringtone).Size;
                }
                return r;
            }
        }
    }
}
