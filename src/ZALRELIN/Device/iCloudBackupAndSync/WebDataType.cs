/*
 * Data category codes. The values 1 to 16 are single bits, but 20, 21, 22 and 25 share bits with
 * them, so compare the codes by equality.
 */
namespace ZALRELIN.Device.iCloudBackupAndSync
{
	enum WebDataType
	{
		WDT_NONE = 0,
		WDT_CONTACTS = 1,
		WDT_CALENDAR = 2,
		WDT_CAMERAROLL = 4,
		WDT_NOTES = 8,
		WDT_REMINDERS = 16,
		WDT_CONTACTS_01 = 20,
		WDT_CALENDAR_01 = 21,
		WDT_CAMERAROLL_01 = 22,
		WDT_NOTE_01 = 25,
		WDT_REMINDER_01 = 32,
	}
}
