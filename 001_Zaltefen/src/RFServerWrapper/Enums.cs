using System;

namespace RFServerWrapper {
	/// <summary>
	/// What a client is streaming: 1 audio only, 2 mirroring, 3 video (the values Module1 stores
	/// on a connection). A new connection streams nothing yet (0).
	/// </summary>
	public enum RFServerWrapperCurrentlyStreaming {
		Unknown = 0,
		StreamingAudio = 1,
		AudioOnly = StreamingAudio,
		CurrentlyStreamingAudioOnly = StreamingAudio,
		RFServerWrapperCurrentlyStreamingMirroring = 2,
		Mirroring = RFServerWrapperCurrentlyStreamingMirroring,
		RFServerWrapperCurrentlyStreamingVideo = 3,
		StreamingVideo = RFServerWrapperCurrentlyStreamingVideo,
		LocalVideo = RFServerWrapperCurrentlyStreamingVideo,
		CurrentlyStreamingVideoAndAudio = RFServerWrapperCurrentlyStreamingVideo,
	}

	/// <summary>
	/// The orientation codes kept on a connection: 0 none, 1 portrait top, 2 portrait bottom,
	/// 3 landscape left, 4 landscape right.
	/// </summary>
	public enum RFServerWrapperDeviceOrientation {
		Unknown = 0,
		DeviceOrientationPortrait = 1,
		RFServerWrapperDeviceOrientationPortraitBottom = 2,
		RFServerWrapperDeviceOrientationLandscapeLeft = 3,
		DeviceOrientationLandscapeLeft = RFServerWrapperDeviceOrientationLandscapeLeft,
		DeviceOrientationLandscapeRight = 4,
	}

	/// <summary>
	/// What happens when a device connects: it waits for the teacher's approval, it is shown, it
	/// is hidden, or it is ignored. The same values go to the engine as _RFDeviceStartupVisibility.
	/// </summary>
	public enum RFServerWrapperDeviceStartupVisibility {
		Prompt = 0,
		NeedsPrompt = Prompt,
		PromptUserIfNecessary = Prompt,
		RFServerWrapperDeviceStartupVisibilityPending = Prompt,
		Blank = Prompt,
		Show = 1,
		ConnectAndShow = Show,
		RFServerWrapperDeviceStartupVisibilityVisible = Show,
		ShowOnScreenThumbnail = Show,
		Hide = 2,
		Hidden = Hide,
		ConnectAndHideIfNotPreviouslyApproved = Hide,
		RFServerWrapperDeviceStartupVisibilityHidden = Hide,
		HideOnScreenThumbnail = Hide,
		Ignore = 3,
	}

	/// <summary>
	/// The resolution the receiver offers to devices.
	/// </summary>
	public enum RFServerWrapperOptimizeMode {
		RFServerWrapperOptimize1080p = 0,
		DefaultResolution = RFServerWrapperOptimize1080p,
		HiRes = RFServerWrapperOptimize1080p,
		RFServerWrapperOptimize720p = 1,
		RFServerWrapperOptimize4K = 2,
		FourK = RFServerWrapperOptimize4K,
		RFServerWrapperOptimize43 = 3,
		Ratio4x3 = RFServerWrapperOptimize43,
		RFServerWrapperOptimizeiPad = 4,
		iPad2 = RFServerWrapperOptimizeiPad,
		RFServerWrapperOptimizeiPhone4s = 5,
		iPhone4 = RFServerWrapperOptimizeiPhone4s,
		RFServerWrapperOptimizeiPhone5s = 6,
		iPhone5 = RFServerWrapperOptimizeiPhone5s,
		RFServerWrapperOptimizeiPhone6 = 7,
		iPhone6 = RFServerWrapperOptimizeiPhone6,
		RFServerWrapperOptimizeiPhone6Plus = 8,
		iPhone6Plus = RFServerWrapperOptimizeiPhone6Plus,
		RFServerWrapperOptimizeiPhoneX = 9,
		iPhoneX = RFServerWrapperOptimizeiPhoneX,
	}

	/// <summary>
	/// No password, a password the teacher sets, or a code shown on screen for each connection.
	/// </summary>
	public enum RFServerWrapperPasswordMode {
		RFServerWrapperPasswordModeNone = 0,
		NoPassword = RFServerWrapperPasswordModeNone,
		RFServerWrapperPasswordModeCustom = 1,
		RFServerWrapperPasswordModeSimple = RFServerWrapperPasswordModeCustom,
		StringPassword = RFServerWrapperPasswordModeCustom,
		RFServerWrapperPasswordModeNumericCode = 2,
		KeypadPassword = RFServerWrapperPasswordModeNumericCode,
	}

	public enum RFServerWrapperVideoPlaybackMode {
	}

	public enum RFServerWrapperRecorderState {
		Stopped = 0,
		Started = 1,
	}

	public enum RFServerWrapperAirPlayHTTPVideoClientState {
		AirPlayVideoStateStopped = 0,
	}

	public enum RFWinLayoutScaleMode {
		StretchToFit = 0,
		ActualSize = 1,
		HalfSize = 2,
	}

	/// <summary>
	/// The kind of device on a connection, one bit each, so a set of valid frames is a mask.
	/// </summary>
	[Flags]
	public enum RFWinClientDeviceType : ulong {
		DeviceTypeUnknown = 0,
		DeviceTypeIPad = 1UL << 0,
		RFWinClientDeviceTypeIPad = DeviceTypeIPad,
		DeviceTypeIPadAir = 1UL << 1,
		RFWinClientDeviceTypeIPadAir = DeviceTypeIPadAir,
		DeviceTypeIPadmini = 1UL << 2,
		RFWinClientDeviceTypeIPadmini = DeviceTypeIPadmini,
		DeviceTypeIPadPro = 1UL << 3,
		RFWinClientDeviceTypeIPadPro = DeviceTypeIPadPro,
		DeviceTypeIPadPro9_7 = 1UL << 4,
		RFWinClientDeviceTypeIPad9_7Pro = DeviceTypeIPadPro9_7,
		RFWinClientDeviceTypeIPad10_5Pro = 1UL << 5,
		DeviceTypeIPhone4 = 1UL << 6,
		RFWinClientDeviceTypeIPhone4s = DeviceTypeIPhone4,
		DeviceTypeIPhone5 = 1UL << 7,
		RFWinClientDeviceTypeIPhone5 = DeviceTypeIPhone5,
		DeviceTypeIPhone5c = 1UL << 8,
		RFWinClientDeviceTypeIPhone5c = DeviceTypeIPhone5c,
		DeviceTypeIPhone5s = 1UL << 9,
		RFWinClientDeviceTypeIPhone5s = DeviceTypeIPhone5s,
		DeviceTypeIPhoneSE = 1UL << 10,
		RFWinClientDeviceTypeIPhoneSE = DeviceTypeIPhoneSE,
		DeviceTypeIPhone6 = 1UL << 11,
		RFWinClientDeviceTypeIPhone6 = DeviceTypeIPhone6,
		DeviceTypeIPhone6Plus = 1UL << 12,
		RFWinClientDeviceTypeIPhone6plus = DeviceTypeIPhone6Plus,
		DeviceTypeIPhone6S = 1UL << 13,
		RFWinClientDeviceTypeIPhone6s = DeviceTypeIPhone6S,
		DeviceTypeIPhone6SPlus = 1UL << 14,
		RFWinClientDeviceTypeIPhone6splus = DeviceTypeIPhone6SPlus,
		DeviceTypeIPhone7 = 1UL << 15,
		RFWinClientDeviceTypeIPhone7 = DeviceTypeIPhone7,
		DeviceTypeIPhone7Plus = 1UL << 16,
		RFWinClientDeviceTypeIPhone7plus = DeviceTypeIPhone7Plus,
		RFWinClientDeviceTypeIPhone8 = 1UL << 17,
		RFWinClientDeviceTypeIPhone8plus = 1UL << 18,
		RFWinClientDeviceTypeIPhoneX = 1UL << 19,
		DeviceTypeIPod = 1UL << 20,
		RFWinClientDeviceTypeIPod = DeviceTypeIPod,
		RFWinClientDeviceTypeIPhoneiPod = 1UL << 21,
		DeviceTypeCastStick = 1UL << 22,
		RFWinClientDeviceTypeChromecast = DeviceTypeCastStick,
		DeviceTypeCastBox = 1UL << 23,
		DeviceTypeAndroidOther = 1UL << 24,
		RFWinClientDeviceTypeAndroidPhone = DeviceTypeAndroidOther,
		RFWinClientDeviceTypeNexusPhone4_3 = 1UL << 25,
		RFWinClientDeviceTypeNexusPhone3_2 = 1UL << 26,
		RFWinClientDeviceTypeNexusPhone16_10 = 1UL << 27,
		RFWinClientDeviceTypeNexusPhone5_3 = 1UL << 28,
		RFWinClientDeviceLocalCamera = 1UL << 29,
		RFWinClientDeviceTypeSamsungGalaxyPhoneS8 = 1UL << 30,
		RFWinClientDeviceTypeGooglePixelPhoneXL = 1UL << 31,
		RFWinClientDeviceTypeGooglePixelTablet = 1UL << 32,
		DeviceTypePC = 1UL << 33,
		RFWinClientDeviceTypePCDesktop = DeviceTypePC,
		DeviceTypeMac = 1UL << 34,
		RFWinClientDeviceTypeMacDesktop = DeviceTypeMac,
		DeviceTypeWebcam = 1UL << 35,
		RFWinClientDeviceTypeWebcam = DeviceTypeWebcam,
		DeviceTypeLocalDisplay = 1UL << 36,
		RFWinClientDeviceTypeLocalDisplay = DeviceTypeLocalDisplay,
		DeviceTypeRemote = 1UL << 37,
		DeviceTypeStudent = 1UL << 38,
		DeviceTypeWinMini = 1UL << 39,
	}

	/// <summary>
	/// The device types that the program tells apart by their role rather than their model.
	/// </summary>
	public static class RFServerWrapperDeviceTypes {
		public const RFWinClientDeviceType Remote = RFWinClientDeviceType.DeviceTypeRemote;
		public const RFWinClientDeviceType WinMini = RFWinClientDeviceType.DeviceTypeWinMini;
	}

	public struct RFWinLayoutRect {
		public Double x;
		public Double y;
		public Double width;
		public Double height;
	}
}
