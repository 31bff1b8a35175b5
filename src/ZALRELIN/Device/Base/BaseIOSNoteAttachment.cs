namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// A note attachment item over its record.
    /// </summary>
    public abstract class BaseIOSNoteAttachment<T> : DataItem<T> where T : BaseIOSNoteAttachmentRecord, new()
    {
        protected BaseIOSNoteAttachment()
        {
        }

        protected BaseIOSNoteAttachment(T record)
            : base(record)
        {
        }
    }
}
