/*
 * Static wrappers that report the running device: deviceType reduces the Unity platform to a short
 * tag, and the other properties pass SystemInfo values straight through.
 */
using UnityEngine;
using Brirezo.Core;

namespace Brirezo.Services
{
	public sealed class DeviceService : MonoBehaviour, IService
	{
		#region Service

		public static string deviceType
		{
			get
			{
				// Any platform other than Android or iPhone, including the editor and desktop
				// players, yields "unity".
				switch (Application.platform)
				{
				case RuntimePlatform.Android: return "android";
				case RuntimePlatform.IPhonePlayer: return "ios";
				default: return "unity";
				}
			}
		}

		public static string deviceModel { get { return SystemInfo.deviceModel; } }

		public static string operatingSystem { get { return SystemInfo.operatingSystem; } }

		public static string processorType { get { return SystemInfo.processorType; } }

		public static int processorCount { get { return SystemInfo.processorCount; } }

		public static string graphicsDevice { get { return SystemInfo.graphicsDeviceName; } }

		/// <summary>
		/// SystemInfo reports both memory sizes in megabytes.
		/// </summary>
		public static int graphicsMemory { get { return SystemInfo.graphicsMemorySize; } }

		public static int systemMemory { get { return SystemInfo.systemMemorySize; } }

		#endregion
	}
}
