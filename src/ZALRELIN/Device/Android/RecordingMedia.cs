/*
 * Represents one recording on the device. It is created from an existing media's record, from a
 * record read from the list file, or as a new audio item with a path and an id. Each constructor
 * works out the storage medium from the device's storage infos and the item's path, so the path
 * must be set first.
 */
using ZALRELIN.Device.Android.Serialization;


namespace ZALRELIN.Device.Android
{
	class RecordingMedia : PlayableMedia<RecordingMediaRecord>, IRecordingMedia
	{
		private RecordingManager owner;
		private int folderId;

		public RecordingMedia(RecordingManager owner, IPlayableMedia item)
		{
			this.owner = owner;

			// The explicit cast throws InvalidCastException when the record is of another type.
			this.Record = (RecordingMediaRecord)item.Record;

			this.StoreMedium = AndroidUtils.GetStoreMedium(this.owner.Device.StorageInfos, this.Path);

			folderId = 0;
		}

		public RecordingMedia(RecordingManager owner, RecordingMediaRecord record)
		{
			this.owner = owner;

			this.Record = record;
			this.StoreMedium = AndroidUtils.GetStoreMedium(this.owner.Device.StorageInfos, this.Path);

			folderId = 0;
		}

		public RecordingMedia(RecordingManager owner, long id,
			string fullName, MediaCategoryType category)
			: base(fullName, category)
		{
			this.owner = owner;

			this.Id = id;
			this.MediaType = MediaType.Audio;
			this.StoreMedium = AndroidUtils.GetStoreMedium(this.owner.Device.StorageInfos, this.Path);

			folderId = 0;
		}

		public override void Assign(object source)
		{
			base.Assign(source);
		}

		public override FileManager FileManager
		{
			get { return this.owner.Device.FileManager; }
		}

		public int FolderId
		{
			get { return folderId; }
			set { folderId = value; }
		}
	}
}
