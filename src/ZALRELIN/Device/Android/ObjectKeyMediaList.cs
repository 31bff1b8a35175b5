namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A list of media whose ids are objects (the phone's media store ids).
    /// </summary>
    class ObjectKeyMediaList<T, TI> : DataItemList<T, TI>
        where T : class, TI, IObjectIdKeyDataItem
        where TI : class
    {
        /// <summary>
        /// The first media whose id equals id (object.Equals: a boxed int is not a long of the
        /// same value), or null.
        /// </summary>
        public TI Find(object id)
        {
            foreach (T item in this)
            {
                if (object.Equals(item.Id, id))
                    return item;
            }
            return null;
        }
    }
}
