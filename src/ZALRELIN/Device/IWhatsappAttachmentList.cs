namespace ZALRELIN.Device
{
    /// <summary>
    /// 输出到外部的附件列表
    /// </summary>
    public interface IWhatsappAttachmentList : System.Collections.ICollection, System.Collections.IEnumerable, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList
    {
        #region public
        /// <summary>
        /// 指定索引的项目
        /// </summary>
        /// <param name="index">CurrentIndex</param>
        /// <returns></returns>
        IWhatsappAttachment this[int index] { get; }
        /// <summary>
        /// 新建
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="fileName">文件名</param>
        /// <param name="mimeType">类型名称</param>
        /// <param name="mediaType">媒体类型</param>
        /// <returns></returns>
        IWhatsappAttachment Add(string title, string fileName, string mimeType, MediaType mediaType);
        /// <summary>
        /// 查找指定ID的项目
        /// </summary>
        /// <param name="id">文件编号，文件名 或 描述（标题/主题）</param>
        /// <returns></returns>
        IWhatsappAttachment Find(object id);

        /// <summary>
        /// 清除
        /// </summary>
        void Clear();

        /// <summary>
        /// 删除，删除后被删除对象也无效
        /// </summary>
        /// <param name="value"></param>
        bool Remove(IWhatsappAttachment value);

        /// <summary>
        /// 删除指定下标的项目，删除后被删除对象也无效
        /// </summary>
        /// <param name="index"></param>
        void RemoveAt(int index);
        #endregion
    }
}
