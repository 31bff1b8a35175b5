/*
 * Holds Document items and finds one by Id or by path, scanning in order and returning the first
 * match or null; adding by file name is not supported.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

using ZALRELIN.Common;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
	class DocumentList : DataItemList<Document, IDocument>, IDocumentList
	{
		private DocumentManager owner;

		internal DocumentList(DocumentManager owner)
		{
			this.owner = owner;
		}

		public IDocument Add(string destFileName)
		{
			throw new NotSupportedException();
		}

		public IDocument Add(string sMusicPath, string destFileName)
		{
			throw new NotSupportedException();
		}

		public IDocument Find(object id)
		{
			foreach (Document document in (IEnumerable<IDocument>)this)
			{
				// Equals compares the boxed int Id with the argument, so an id of another type,
				// such as a long 5, never matches an Id of 5.
				if (document.Id.Equals(id))
					return document;
			}
			return null;
		}

		public IDocument Find(string path)
		{
			foreach (Document document in (IEnumerable<IDocument>)this)
			{
				// Paths are compared ignoring case, so "/A.txt" and "/a.txt" match.
				if (string.Compare(document.Path, path, true) == 0)
					return document;
			}

			return null;
		}

		IDocument IDocumentList.Find(string path)
		{
			return this.Find(path);
		}

		IDocument IDocumentList.Find(object id)
		{
			return this.Find(id);
		}
	}
}
