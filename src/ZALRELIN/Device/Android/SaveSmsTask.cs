/*
 * Saves a set of queued SMS changes to the device. Update tasks for existing threads and messages
 * are gathered into one batch packet, and any other task is run on its own as it comes. After the
 * batch reply, OnSaveSmses maps the ids that were sent to the ids the device returns. Each update
 * task is then completed with the shared response and result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZALRELIN.Common;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;


namespace ZALRELIN.Device.Android
{
	class SaveSmsTask : ZALRELIN.Device.AsyncTask
	{
		SMSManager smsManager;
		ICollection<IQQueryTask> tasks;

		/// <summary>
		/// Items sent in the batch, keyed by the id they had when sent, so the reply's old ids can
		/// find them.
		/// </summary>
		Dictionary<int, SmsThread> threadDict;
		Dictionary<int, SmsItem> smsDict;

		public SaveSmsTask(SMSManager smsManager, ICollection<IQQueryTask> tasks, SyncCompletedHandler completed, object userState)
			: base(completed, userState)
		{
			this.smsManager = smsManager;
			this.tasks = tasks;
		}

		protected override bool OnWork(object workUserState)
		{
			bool success = true;

			// With no tasks nothing is sent and the result is success.
			if (tasks.Count > 0)
			{
				threadDict = new Dictionary<int, SmsThread>();
				smsDict = new Dictionary<int, SmsItem>();

				List<DataSubNode> nodes = new List<DataSubNode>();

				foreach (IQQueryTask task in tasks)
				{
					var saveTask = task as DataItemIQQueryTask;
					if (saveTask != null)
					{

						SmsThread thread = saveTask.DataItem as SmsThread;
						// Only items that exist go in the batch; each one adds the node already
						// built in its update query.
						if (thread != null && thread.ItemExists)
						{
							threadDict[thread.Id] = thread;
							nodes.Add(((SmsThreadUpdateQuery)saveTask.Query.Query).thread);
						}
						else
						{
							SmsItem sms = saveTask.DataItem as SmsItem;
							if (sms != null && sms.ItemExists)
							{
								smsDict[sms.Id] = sms;
								nodes.Add(((SmsUpdateQuery)saveTask.Query.Query).sms);
							}
						}
					}
					else
					{
						// A task that is not a data item's (an add or a removal) is run by itself.
						success &= ExecuteTask(task, 0);
					}
				}

				// Default response, used when the batch is not sent or no async result comes back.
				IQResponseEventArgs responseEventArgs = new IQResponseEventArgs(IQResponseType.response, userState);

				if (tasks.Count > 0 && nodes.Count > 0)
				{
					var session = smsManager.Device.Session;
					var packet = new IQPacket(IQPacketType.set, new SmsBatchUpdateQuery(MediaAction.batch, nodes.ToArray()));

					var asyncResult = session.SendIQPacket(packet, this.OnSaveSmses, null);
					bool batchSuccess = true;

					// With no async result the batch counts as successful.
					if (asyncResult != null)
					{
						batchSuccess = WaitTaskDone(asyncResult);
						responseEventArgs = asyncResult.Response;
					}

					// Every data item task, batched or not, receives the same response and the
					// batch result.
					foreach (var task in tasks)
					{
						var saveTask = task as DataItemIQQueryTask;
						if (saveTask != null)
						{
							saveTask.OnIQCompleted(task, responseEventArgs);

							saveTask.FireCompleted(batchSuccess);
						}
					}
					success &= batchSuccess;
				}
			}

			return success;
		}

		void OnSaveSmses(object sender, IQResponseEventArgs e)
		{
			// A failed reply leaves all ids unchanged.
			if (e.State == IQResponseType.response)
			{
				SmsBatchResponse rsp = e.GetResponse<SmsBatchResponse>();

				if (rsp.thread != null)
				{
					foreach (var node in rsp.thread)
					{
						SmsThread thread;
						if (threadDict.TryGetValue(node.oldid, out thread))
						{
							thread.RemapId(node.oldid, node.id);
						}
					}
				}

				if (rsp.sms != null)
				{
					foreach (var node in rsp.sms)
					{
						SmsItem sms;

						if (smsDict.TryGetValue(node.oldid, out sms))
						{
							sms.RemapId(node.oldid, node.id);

							// update attachments id
							if (node.parts != null && node.parts.Length > 0
								&& sms.Attachments != null && sms.Attachments.Count == (node.parts.Length - 1))
							{
								for (int i = 0; i < node.parts.Length; ++i)
								{
									if (i < sms.Attachments.Count)
									{
										var part = node.parts[i];
										var attachment = (Attachment)sms.Attachments[i];

										attachment.Id = part.id;
										attachment.AcceptChanges();
									}
								}
							}
						}
					}
				}
			}
		}
	}
}
