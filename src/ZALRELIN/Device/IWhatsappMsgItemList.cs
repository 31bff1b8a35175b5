namespace ZALRELIN.Device
{
    /// <summary>
    /// 输出到外部的IWhatsappMsgItemList
    /// </summary>
    public interface IWhatsappMsgItemList : System.Collections.ICollection, System.Collections.IEnumerable, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList
    {
        #region public
        /// <summary>
        /// 指定索引的项目
        /// </summary>
        /// <param name="index">CurrentIndex</param>
        /// <returns></returns>
        IWhatsappMsgItem this[int index] { get; }
        /// <summary>
        /// 新建
        /// </summary>
        /// <param name="numbers">收件人号码</param>
        /// <param name="body">消息内容</param>
        /// <returns>新建的消息项</returns>
        IWhatsappMsgItem Add(string numbers, string body);
        /// <summary>
        /// 查找指定ID的项目
        /// </summary>
        /// <param name="id">编号</param>
        /// <returns></returns>
        IWhatsappMsgItem Find(int id);

        /// <summary>
        /// 清除
        /// </summary>
        void Clear();

        /// <summary>
        /// 删除，删除后被删除对象也无效
        /// </summary>
        /// <param name="value"></param>
        bool Remove(IWhatsappMsgItem value);

        /// <summary>
        /// 删除指定下标的项目，删除后被删除对象也无效
        /// </summary>
        /// <param name="index"></param>
        void RemoveAt(int index);
        #endregion
    }
}
