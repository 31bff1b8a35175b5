/*
 * Enumerations that classify the outcome of app installs and uninstalls over ADB, the step an
 * install has reached, and the status of a raw ADB response.
 */
using System.Reflection;

namespace ZALRELIN.Device.Android
{
	public enum AndroidAppInstallErrorCode
	{
		/// <summary>
		/// Unknown and Default share the value 0, so a stored 0 cannot tell them apart, and which
		/// of the two names ToString gives for 0 is not defined.
		/// </summary>
		Unknown = 0,
		[Obfuscation]Default = 0,
		Confirm = 1,
		/// <summary>
		/// Explicit 2 restarts the count: DeviceNotExists is 3, CanceledByUser 4, and each later
		/// member is one more than the one before.
		/// </summary>
		[Obfuscation]DeviceOffline = 2,
		[Obfuscation]DeviceNotExists,
		[Obfuscation]CanceledByUser,
		[Obfuscation]InstallCanceledByUser,
		[Obfuscation]AlreadyExists,
		[Obfuscation]InvalidApk,
		[Obfuscation]InvalidUri,
		[Obfuscation]InsufficientStorage,
		[Obfuscation]DuplicatePackage,
		[Obfuscation]NoSharedUser,
		[Obfuscation]UpdateIncompatible,
		[Obfuscation]SharedUserIncompatible,
		[Obfuscation]MissingSharedLibrary,
		[Obfuscation]ReplaceCouldntDelete,
		[Obfuscation]Dexopt,
		[Obfuscation]OlderSdk,
		[Obfuscation]ConflictingProvider,
		[Obfuscation]NewerSdk,
		[Obfuscation]TestOnly,
		[Obfuscation]CpuAbiIncompatible,
		[Obfuscation]FailedMissingFeature,
		[Obfuscation]ContainerError,
		[Obfuscation]InvalidInstallLocation,
		[Obfuscation]MediaUnavailable,
		[Obfuscation]InternalError,
		[Obfuscation]InconsistentCertificate,
		[Obfuscation]ManifestMalformed,
		[Obfuscation]UnexpectedException,
		[Obfuscation]NoCertificates,
		[Obfuscation]PermissionDenied,
		[Obfuscation]VerificationTimeout,
		[Obfuscation]UnknownSources
	}

	/// <summary>
	/// Values run from 0 in declaration order, so Confirm is 2 and InstallCanceledByUser is 5.
	/// </summary>
	public enum AndroidAppInstallStep
	{
		Upload = 0,
		Install,
		Confirm,
		InsufficientStorage,
		InvalidUri,
		InstallCanceledByUser
	}

	public enum AndroidAppUninstallErrorCode
	{
		/// <summary>
		/// Unknown and Default are both 0 and no member has 1; DeviceOffline is 3 here but 2 in the
		/// install codes, so same-named codes cannot be cast between the two enums.
		/// </summary>
		[Obfuscation]Unknown = 0,
		Default = 0,
		Confirm = 2,
		DeviceOffline = 3,
		DeviceNotExists,
		[Obfuscation]SystemAppNoRoot,
		[Obfuscation]SystemAppDeleteApkFailed,
		[Obfuscation]RemountBlockFailed
	}

	public enum AdbResponseStatus
	{
		OKAY = 0,
		Failure,
		Cancelled,
		Read,
		ResponseInvalid,
		ReadResponseError
	}
}
