/*
 * Sorts the running platform into families and, on first access to PlatformSpec, picks the prefix
 * for local file URLs and whether local storage is available.
 */
using UnityEngine;

using Debug = UnityEngine.Debug;

namespace GalvaRio
{
/**
	 ios: Runtime Platform IPhonePlayer
	 IPhonePlayer ==> iOS(Apple)

	 osx: Runtime Platform OSXPlayer
	 OSXPlayer==> MacOS

	 uwp: Runtime Platform WSAPlayerX64
         Runtime Platform WSAPlayerARM
         Runtime Platform WSAPlayerX86
	 WSAPlayerX64  ==>  Win Store App x64
	 WSAPlayerARM  ==>  Win Store App ARM
	 WSAPlayerX86  ==>  Win Store App X86

	 win: Runtime Platform WindowsPlayer
         Runtime Platform WindowsEditor

	 WindowsPlayer  ==>  Win Standalone Player
	 WindowsEditor  ==>  Win Editor
**/

	public static class PlatformSpec {
		static PlatformSpec () {
			if (IsEditor ()) {
				fileProtocol = "file:///";
				hasLocalStorage = true;
			} else if (IsAndroid ()) {
				fileProtocol = "file://";
				hasLocalStorage = true;
			} else if (IsWindows ()) {
				fileProtocol = "file:///";
				hasLocalStorage = true;
			} else if (IsApple ()) {
				fileProtocol = "file://";
				// A side effect of first access to this class, on Apple platforms only.
				Application.targetFrameRate = 60; //With the limit of slow transfer, set TargetFrameRate to 60
				hasLocalStorage = true;
			} else {
				Debug.LogErrorFormat ("PlatformSpec() no known platform! platform={0}", Application.platform);
				fileProtocol = string.Empty;
				hasLocalStorage = false;
			}
		}

		//exposed constant variable for external access; define a "interface"
		public static string fileProtocol { get; private set; }
		public static bool hasLocalStorage { get; private set; }
		/// <summary>
		/// Read from Application on every access rather than stored.
		/// </summary>
		public static RuntimePlatform platform { get { return Application.platform; } }

		/// <summary>
		/// Returns true on every platform.
		/// </summary>
		public static bool IsMobilePlatform () {
			return true;
		}
		public static bool IsEditor () {
			return Application.isEditor;
		}

		public static bool IsWindows () {
			var p = platform;
			return p == RuntimePlatform.WindowsPlayer ||
				p == RuntimePlatform.WindowsEditor ||
				p == RuntimePlatform.WSAPlayerX64 ||
				p == RuntimePlatform.WSAPlayerARM ||
				p == RuntimePlatform.WSAPlayerX86;
		}

		public static bool IsApple () {
			var p = platform;
			return p == RuntimePlatform.IPhonePlayer ||
				p == RuntimePlatform.OSXEditor ||
                p == RuntimePlatform.OSXPlayer ||
                p == RuntimePlatform.tvOS;
		}

		public static bool IsAndroid () {
			return platform == RuntimePlatform.Android;
		}

		public static bool IsWebGL () {
			return platform == RuntimePlatform.WebGLPlayer;
		}

		/// <summary>
		/// Editor platforms and tvOS are not listed, so they come back as the enum name itself.
		/// </summary>
		public static string GetShortOSName () {
			var p = platform;
			switch (p) {
				case RuntimePlatform.WSAPlayerARM:
				case RuntimePlatform.WSAPlayerX64:
				case RuntimePlatform.WSAPlayerX86:
				case RuntimePlatform.WindowsPlayer:
					return "Windows";
				case RuntimePlatform.IPhonePlayer:
					return "iOS";
				case RuntimePlatform.OSXPlayer:
					return "MacOS";
				default:
					return p.ToString ();
			}
		}
	}
}
