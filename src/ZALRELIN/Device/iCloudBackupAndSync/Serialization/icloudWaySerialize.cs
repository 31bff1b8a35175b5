/*
 * Account verification state read from a service response: which methods are supported, such as
 * trusted devices, trusted phone numbers and push modes, and how the last code push went.
 * UserVerifyInfo is the root that joins SupportVerify and LastPushInfos.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ZALRELIN.Device.iCloudBackupAndSync.Serialization
{
	/// <summary>
	/// A trusted number in full and masked forms, plus its last two digits, under an integer id.
	/// </summary>
	[Obfuscation]
	public class TrustPhoneNumberListItem
	{
		public int id { get; set; }
		public string numberWithDialCode { get; set; }
		public string obfuscatedNumber { get; set; }
		public string lastTwoDigits { get; set; }
	}
	[Obfuscation]
	public class SupportVerify
	{
		public bool hasTrustDevice { get; set; }
		public bool hasTrustedPhoneNumber { get; set; }
		public List<TrustPhoneNumberListItem> TrustPhoneNumberList { get; set; }
		public List<string> supportPhonePushMode { get; set; }
       
	}

	[Obfuscation]
	public class PushSecurityCodeInfo
	{
		public int length { get; set; }
		public bool tooManyCodesSent { get; set; }
		public bool tooManyCodesValidated { get; set; }
		public bool securityCodeLocked { get; set; }
		public bool securityCodeCooldown { get; set; }
	}
	[Obfuscation]
	public class LastPushInfos
	{
		public string lastPushMode { get; set; }
		public PushSecurityCodeInfo pushSecurityCodeInfo { get; set; }
	}
	[Obfuscation]
	public class UserVerifyInfo
	{
		public SupportVerify supportVerify { get; set; }
		public LastPushInfos lastPushInfos { get; set; }
	}
}
