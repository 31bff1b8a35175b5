using System;

namespace ZALRELIN.Device.Android
{
	public enum AndroidAppInstallMedia
	{
		Unknown = -1,
		Auto = 0,
		Memory,
		SD
	}

	[Flags]
	public enum AndroidAppInstallOptions
	{
		None = 0,
		Default = 0,//安装到默认位置
		Overwrite = 1,//强制(覆盖)安装 adb install -r
		AllowDowngrade = 2,//允许版本降级 adb install -d
		GrandAllPermissions = 4,//安装时授权所有权限 （adb install -g）android6 以上
		ForceOverwrite = AndroidAppInstallOptions.Overwrite | AndroidAppInstallOptions.AllowDowngrade
	}

	[Flags]
	public enum AndroidAppUninstallOptions
	{
		None = 0,
		Default = 0,
		KeepData = 1,
	}

	/// <summary>
	/// Order sets the numeric values, None being 0. Code that stores or compares these depends on
	/// that order.
	/// </summary>
	public enum AndroidDeviceStatus
	{
		/// <summary>
		/// Android 设备不存在
		/// </summary>
		None,
		/// <summary>
		/// 执行Adb序列号获取状态等出错
		/// </summary>
		Unknown,
		/// <summary>
		/// 脱机
		/// </summary>
		Offline,
		/// <summary>
		/// 需要授权
		/// </summary>
		Auth,
		/// <summary>
		/// 小机
		/// </summary>
		Device,
		/// <summary>
		/// 小机+Recover
		/// </summary>
		Recovery,
		/// <summary>
		/// Bootloader
		/// </summary>
		Fastboot,
		/// <summary>
		/// 小机+Download Mode
		/// </summary>
		Download
	}

	/// <summary>
	/// Lets a running bridge task be pointed at a new device serial while it runs.
	/// </summary>
	public interface IADBTransportTask
	{
		string DeviceSn { get; set; }
	}
}
