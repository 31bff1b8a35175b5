using System;
namespace ZALRELIN.Device
{
    /// <summary>
    /// 输出到外部的WhatsappThreadList
    /// </summary>
    public interface IWhatsappThreadList : System.Collections.ICollection, System.Collections.IEnumerable, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList
    {
        #region public
        /// <summary>
        /// 指定索引的项目
        /// </summary>
        /// <param name="index">CurrentIndex</param>
        /// <returns></returns>
        IWhatsappThread this[int index] { get; }
        /// <summary>
        /// 新建
        /// </summary>
        /// <param name="id">对话编号</param>
        /// <returns></returns>
        IWhatsappThread Add(int id);
        /// <summary>
        /// 新建
        /// </summary>
        /// <param name="id">对话编号</param>
        /// <param name="numbers">参与人号码</param>
        /// <param name="lastTime">最后消息的时间</param>
        /// <returns></returns>
        IWhatsappThread Add(int id, string[] numbers, DateTime lastTime);
        /// <summary>
        /// 查找指定ID的项目
        /// </summary>
        /// <param name="id">编号</param>
        /// <returns></returns>
        IWhatsappThread Find(int id);
        /// <summary>
        /// 查找指定参与人号码的项目
        /// </summary>
        /// <param name="numbers">参与人号码</param>
        /// <returns></returns>
        IWhatsappThread Find(string[] numbers);

        /// <summary>
        /// 清除
        /// </summary>
        void Clear();

        /// <summary>
        /// 删除，删除后被删除对象也无效
        /// </summary>
        /// <param name="value"></param>
        bool Remove(IWhatsappThread value);

        /// <summary>
        /// 删除指定下标的项目，删除后被删除对象也无效
        /// </summary>
        /// <param name="index"></param>
        void RemoveAt(int index);
        #endregion
    }
}
