/*
 * Keeps the browser bookmark list for an Android device. Loading goes over the session:
 * BookmarkOperator passes pages of responses to OnLoad, which rebuilds the list and bumps its
 * version. Saving sends no per-item requests. Instead it writes every non-deleted bookmark into an
 * XML file under the device's SDCardRootTransfer folder through the device file manager, then
 * returns a DummyAsyncTask created with true. The SyncState setter is public so BookmarkManager
 * can drive the state for clears and dirty marks.
 */
namespace ZALRELIN.Device.Android
{
    using System;
    using System.IO;
    using System.Xml;
    using ZALRELIN.Common;
    using ZALRELIN.Device;
    using ZALRELIN.Device.Android.Protocols;
    using ZALRELIN.Device.Android.Protocols.Packets;
    using ZALRELIN.Device.Base;

    internal class BookmarkList : DataItemList<Bookmark, IBookmark>, IBookmarkList
    {
        private BookmarkManager owner;
        private SyncState syncState;
        /// <summary>
        /// Highest id loaded or handed out. Add uses one more than this value: for example, after
        /// loading ids 5 and 12, the next new bookmark gets 13.
        /// </summary>
        private int maxId = 0;
        private const string HWBookmarkListName = "Bookmark.xml";
        private const String DateFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Joined with UnixPath, so the file sits directly in the device's SDCardRootTransfer
        /// folder.
        /// </summary>
        private string HWBookmarkListFilePath
        {
            get
            {
                return UnixPath.Combine(this.owner.Device.SDCardRootTransfer, HWBookmarkListName);
            }
        }
        internal BookmarkList(BookmarkManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Returns the state to Initial and empties the list but leaves maxId as it is. Later Adds
        /// keep counting from the old maximum.
        /// </summary>
        internal void Reset()
        {
            this.syncState = SyncState.Initial;
            ListClear();
        }

        #region Implementation of IMobileListSync

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.LoadAndSave; }
        }

        public SyncState SyncState
        {
            get
            {
                return this.syncState;
            }

            set
            {
                this.syncState = value;
            }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.LoadAndSave; }
        }
        #endregion 

        #region Methods of IBookmarkList

        /// <summary>
        /// 创建一条新的Bookmark并添加到当前Bookmark列表
        /// </summary>
        ///
        /// <para>Date: 2010-4-20 Create</para>
        public IBookmark Add(string title, string url, int parentId, BookmarkType type)
        {
            Bookmark item = new Bookmark(this.owner, title, url, parentId, type);
            item.Id = ++this.maxId;
            Add(item);
            return item;
        }

        /// <summary>
        /// 查找具有特定标识符的Bookmark
        /// </summary>
        ///
        /// <para>Date: 2010-4-20 Create</para>
        public IBookmark Find(int id)
        {
            // Linear scan that returns the first bookmark whose id matches, or null when none
            // does.
            foreach (IBookmark m in this)
                if (m.Id == id)
                    return m;
            return null;
        }
        #endregion

        #region Methods of IMobileListSync

        /// <summary>
        /// 向手机保存全部Bookmark列表
        /// </summary>
        ///
        /// <para>Date: 2010-4-20 Create</para>
        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return Save(callback, null, userState);
        }

        /// <summary>
        /// 向手机保存全部Bookmark列表
        /// </summary>
        ///
        /// <para>Date: 2010-4-20 Create</para>
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler callback, object userState)
        {
            // The file is written synchronously inside this call, and the DummyAsyncTask is
            // created only afterwards. An exception from the file write therefore propagates to
            // the caller instead of reaching allCompleted.
            this.SyncState = SyncState.Saving;
            
            SaveToHWXml();

            return new DummyAsyncTask(true, allCompleted, userState);
        }

        //保存到华为的XML列表中
        private Boolean SaveToHWXml()
        {
            Loger.Info("<BookmarkManager> SaveToHWXml");
            XmlDocument xmlDocument = new XmlDocument();
            XmlNode xmlNode = xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);
            xmlDocument.AppendChild(xmlNode);
            // The root element is named memo. It is attached to the document after the
            // declaration, and only once all nodes have been added to it.
            XmlElement xmlElement = xmlDocument.CreateElement("memo");

            foreach (Bookmark item in this)
            {
                // Deleted items are left out of the written file, but the in-memory list still
                // keeps them.
                if (item.ItemState == DataItemState.Deleted) continue;
                XmlElement xEle = this.InserNode(item, xmlDocument);
                xmlElement.AppendChild(xEle);
            }
            xmlDocument.AppendChild(xmlElement);
            String path = HWBookmarkListFilePath;
            String path1 = System.IO.Path.GetDirectoryName(path);
            // The parent directory is taken with System.IO.Path and created through the device
            // file manager when missing, before the file is opened.
            if (!owner.Device.FileManager.Exists(path1)) owner.Device.FileManager.CreateDirectory(path1);
            // The file is opened with FileStreamAccess.CreateNew. The using block disposes the
            // stream once the document has been saved into it.
            using (Stream stream = owner.Device.FileManager.Open(path, FileStreamAccess.CreateNew, FileOptions.None))
                xmlDocument.Save(stream);
            return true;
        }

        //添加XML节点
        private XmlElement InserNode(Bookmark item, XmlDocument xmlDoc)
        {
            // Each bookmark becomes one node element with ten text children in a fixed order.
            // Numbers are written with ToString: for example, Id 7 and ParentId 0 give id 7 and
            // parent-id 0.
            XmlElement xmlElement = xmlDoc.CreateElement("node");
            xmlElement.AppendChild(this.GetXmlNode(xmlDoc, "id", item.Id.ToString()));
            xmlElement.AppendChild(this.GetXmlNode(xmlDoc, "parent-id", item.ParentId.ToString()));
            xmlElement.AppendChild(this.GetXmlNode(xmlDoc, "title", item.Title));
            xmlElement.AppendChild(this.GetXmlNode(xmlDoc, "url", item.Url));
            xmlElement.AppendChild(this.GetXmlNode(xmlDoc, "type", item.Type.ToString()));
            xmlElement.AppendChild(this.GetXmlNode(xmlDoc, "kind", item.Kind.ToString()));
            xmlElement.AppendChild(this.GetXmlNode(xmlDoc, "special-type", item.SpecialType.ToString()));
            xmlElement.AppendChild(this.GetXmlNode(xmlDoc, "position", item.Position.ToString()));
            xmlElement.AppendChild(this.GetXmlNode(xmlDoc, "read", item.Read.ToString()));
            xmlElement.AppendChild(this.GetXmlNode(xmlDoc, "children-count", item.ChildrenCount.ToString()));
            return xmlElement;
        }

        private XmlElement GetXmlNode(XmlDocument xmlDoc, string name, string value)
        {
            XmlElement xneName = xmlDoc.CreateElement(name);
            // Setting InnerText stores the value as text, so characters such as < or & in a title
            // or url are escaped rather than parsed as markup.
            xneName.InnerText = value;
            return xneName;
        }

        private void OnSaveItems(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Success)
            {
                this.SyncState = SyncState.Loaded;
            }
        }

        /// <summary>
        /// 从手机加载全部Bookmark列表
        /// </summary>
        ///
        /// <para>Date: 2010-4-20 Create</para>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // Uses a page size of 50 and no per-page handler.
            return Load(50, null, callback, userState);
        }

        /// <summary>
        /// 从手机加载全部Bookmark列表
        /// </summary>
        ///
        /// <para>Date: 2010-4-20 Create</para>
        public IAsyncTask Load(int pageSize, SyncPageReadHandler pageCompleted, SyncCompletedHandler callback, object userState)
        {
            this.SyncState = SyncState.Loading;
            return BookmarkOperator.LoadBookmarks(this.owner.Device.Session, pageSize, this.OnLoad, pageCompleted, callback, userState);
        }

        /// <summary>
        /// Loaded bookmarks get parent 0 and type Google, since the response items carry only id,
        /// title and url.
        /// </summary>
        private void OnLoad(object sender, IQResponseEventArgs e)
        {
            // Only a response state updates the list. Any other state leaves the loaded items in
            // place and sets Error.
            if (e.State == IQResponseType.response)
            {
                // The reload replaces the list from its first page, so unsaved local changes are
                // lost.
                BookmarkResponse response = e.GetResponse<BookmarkResponse>();
                if (response.IsFirstPage)
                    this.ListClear();
                if (response.items != null)
                    foreach (BookmarkItem item in response.items) //store
                    {
                        Bookmark m = new Bookmark(this.owner, item.title, item.url, 0, BookmarkType.Google);
                        m.Id = item.id;
                        this.maxId = Math.Max(this.maxId, item.id);
                        this.ListAdd(m);
                        m.AcceptChanges();
                    }
                this.SyncState = SyncState.Loaded;
                // Unlike the alarm list's loader, this one bumps the version after every
                // successful page.
                IncVersion();
            }
            else this.SyncState = SyncState.Error;
        }

        #endregion
    }
}
