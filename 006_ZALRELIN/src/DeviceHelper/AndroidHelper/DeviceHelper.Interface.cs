namespace ZALRELIN.DeviceHelper.AndroidHelper
{
    /// <summary>
    /// Change state of a record: 0 none, 1 insert, 2 update, 3 delete, 4 error.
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
        error=4
    }
}
