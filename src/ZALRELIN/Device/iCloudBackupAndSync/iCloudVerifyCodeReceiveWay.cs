/*
 * Ways to receive a verification code: phone, SMS or voice.
 */
using System.Reflection;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
	[Obfuscation]
	public enum iCloudVerifyCodeReceiveWay
	{
		Phone = 0,
		SMS = 1,
		Voice = 2,
	}
}
