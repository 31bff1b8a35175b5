/*
 * Narrows the file transfer task to playable media by exposing the inherited source and
 * destination items typed as IPlayableMedia.
 */
namespace ZALRELIN.Device.Transfer
{
	public abstract class PlayableMediaItemTransferTask : FileMediaItemTransferTask
	{
		public PlayableMediaItemTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, IPlayableMedia sourceItem, TransferContentType contentType, TransferOptions options) : base(sourceDevice, destDevice, sourceItem, contentType, options)
		{
		}

		public IPlayableMedia SourceMedia
		{
			get { return (IPlayableMedia)this.sourceItem; }
		}
		public IPlayableMedia DestMedia
		{
			// A null destItem passes through as null, but a destItem that is not IPlayableMedia
			// makes this cast throw InvalidCastException.
			get { return (IPlayableMedia)this.destItem; }
			protected set { this.destItem = value; }
		}
	}
}
