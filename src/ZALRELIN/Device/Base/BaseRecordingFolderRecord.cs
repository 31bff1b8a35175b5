/*
 * Holds the raw field values of one recording folder. BaseRecordingFolder<T> exposes every field
 * except itemsCount through its properties.
 */
using System.Reflection;

namespace ZALRELIN.Device.Base
{
	public class BaseRecordingFolderRecord : DataRecord
	{
		[Obfuscation]
		public int folderId;

		[Obfuscation]
		public string folderName;

		[Obfuscation]
		public string uid;

		[Obfuscation]
		public int itemsCount;

		[Obfuscation]
		public int type;

		[Obfuscation]
		public int rank;
	}
}
