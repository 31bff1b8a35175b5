namespace ZALRELIN.DeviceHelper.AndroidHelper
{
    /// <summary>
    /// Change state of a record: 0 none, 1 insert, 2 update, 3 delete, 4 error. usingOld,
    /// Inserted, Updated and Deleted are other names of none, insert, update and delete.
    /// </summary>
    public enum EIState
    {
        /// <summary>
        /// 默认没有改变 可以不操作
        /// </summary>
        none =0,
        /// <summary>
        /// 插入
        /// </summary>
        insert=1,
        /// <summary>
        /// 修改
        /// </summary>
        update=2,
        /// <summary>
        /// 删除
        /// </summary>
        delete=3,
        /// <summary>
        /// 发置错误 未检验
        /// </summary>
        error=4,
        /// <summary>
        /// Sent without a marker (still none): setState turns it into update.
        /// </summary>
        usingOld=none,
        Inserted=insert,
        Updated=update,
        Deleted=delete
    }
}
