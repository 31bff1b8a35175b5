/*
 * Keeps a device's recordings and creates entries for new recording files. It works out where each
 * file goes and gives it a numeric id one above the highest id in the list. RecordingManager owns
 * the list and fills it when loading.
 */
using ZALRELIN.Common;
using ZALRELIN.Device.Android.Serialization;
using System.IO;



namespace ZALRELIN.Device.Android
{
	/// <summary>
	/// Recording list that gives a new item an id one above every id it holds, loaded ones too.
	/// </summary>
	class RecordingList : ObjectKeyMediaList<RecordingMedia, IRecordingMedia>, IRecordingList
	{
		RecordingManager owner;
		/// <summary>
		/// Highest id handed out so far; it only grows, so an id freed by a removal is not given
		/// out again.
		/// </summary>
		private long maxId = 0;

		internal RecordingList(RecordingManager owner)
		{
			this.owner = owner;
		}

		const string recordingsFolder = "Recordings";

		public IRecordingMedia Add(string destFileName)
		{
			return Add(destFileName, MediaCategoryType.Recording);
		}

		public IRecordingMedia Add(string destFileName, MediaCategoryType category)
		{
			string extFileName;

			// A name with no folder part goes under the card's Sounds folder, and a path with a
			// folder keeps its own location.
			if (string.IsNullOrEmpty(UnixPath.GetDirectoryName(destFileName)))
			{
				extFileName = UnixPath.Combine(owner.Device.SDCardRoot, "Sounds",
					UnixPath.ReplaceFileNameInvalidChars(destFileName));
			}
			else
			{
				if (!OSUtils.IsAndroid)
				{
					extFileName = UnixPath.ReplaceFileNameInvalidChars(destFileName);
				}
				else
				{
					extFileName = destFileName;
				}
			}

			// Example: ids 3 and 7 in the list give maxId 7 and a new id of 8; Convert.ToInt64
			// throws if an Id can't be converted.
			foreach (RecordingMedia item in this)
				maxId = System.Math.Max(maxId, System.Convert.ToInt64(item.Id));
			var recording = new RecordingMedia(owner, ++maxId, extFileName, MediaCategoryType.Recording);

			this.Add(recording);

			return recording;
		}

		public long TotalSize
		{
			get
			{
				long size = 0;

				foreach (var item in this)
				{
					size += item.Size;
				}

				return size;
			}
		}
	}
}
