/*
 * Holds the raw field values of one recording row. BaseRecordingItem<T> reads its Title, Path,
 * Duration, AddedTime, Id and FolderId through its own properties.
 */
using System;
using System.Reflection;

namespace ZALRELIN.Device.Base
{
	public class BaseIOSRecordingRecord : DataRecord
	{
		[Obfuscation]
		public long Id;

		[Obfuscation]
		public long SyncId;

		[Obfuscation]
		public DateTime AddedTime;

		[Obfuscation]
		public double Duration;

		[Obfuscation]
		public string Title;

		[Obfuscation]
		public string Path;

		[Obfuscation]
		public int flags;

		[Obfuscation]
		public int FolderId;

		[Obfuscation]
		public string LocalPath;

		[Obfuscation]
		public string Title2;
	}
}
