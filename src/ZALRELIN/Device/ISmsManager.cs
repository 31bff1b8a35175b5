using System;
using ZALRELIN.Tasks;

namespace ZALRELIN.Device
{
    public delegate void SmsNotificationEventHandler(object sender, SmsNotificationEventArgs e);

    /// <summary>
    /// Threads and AllSms give two views of the same messages: grouped and flat.
    /// </summary>
    public interface ISmsManager : IMobileResManager
    {
        ISmsThreadList Threads { get; }

        ISmsItemList AllSms { get; }

        event SmsNotificationEventHandler SmsNotification;

        /// <summary>
        /// send sms to specified number
        /// </summary>
        /// <param name="toNumber">Number to be sent to.</param>
        /// <param name="content">Content of the SMS message.</param>
        /// <param name="smsType">Sms Type.</param>
        /// <param name="completed">Callback when asynchronous operation to be complete.</param>
        /// <param name="task">Asynchronous operation task.</param>
        ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task);

        /// <summary>
        /// Tells which SMS features the handset supports; check it before sending.
        /// </summary>
        SmsCapacitabilities Capacitabilities { get; }

        int SMSCount { get; }
    }
}
