/*
 * Chooses a quality level for the device and reports device details. DetectQuality first looks for
 * a saved user choice in PlayerPrefs under USER_QUALITY_OPTION and, when it differs from the
 * current level, applies it as a Unity quality level and stops. Otherwise it takes a tag from
 * GetDeviceQuality and hands it to SetCustomQuality. The screen and memory helpers sort pixel
 * count and system RAM into tags, and the inspector can force the memory tag. GetDeviceSystemInfo
 * builds one diagnostic string, caches it and logs it on each call.
 */
using UnityEngine;

using Zenlebex.Framework;

namespace OBDATEC
{
    public class QualityManager : Singleton<QualityManager>
    {
        public enum QualityTag
        {
            NO_SUPPORT = 0,
            LOW,
            MEDIUM,
            HIGH
        };

        public enum UserOption
        {
            NONE = 0,
            HIGH,
            MEDIUM,
            LOW
        }

        public enum UserGraphicsDevice
        {
            NO_CARE = 0,
            Adreno_225,
        }

        /// <summary>
        /// These values are pixel-count thresholds compared in GetDeviceScreenSize, so changing
        /// them moves the bucket boundaries.
        /// </summary>
        public enum ScreenSizeTag
        {
            LOW = 0,
            MEDIUM = 800000,
            LARGE = 2000000
        }

        /// <summary>
        /// These values are only ordinals. The 700 and 1000 noted beside MEDIUM and LARGE are the
        /// megabyte cutoffs that GetDeviceMemorySize applies to SystemInfo.systemMemorySize.
        /// </summary>
        public enum MemorySizeTag
        {
            AUTOMATIC = 0,
            LOW = 1,
            MEDIUM = 2, 	// 700
            LARGE = 3		// 1000
        };

        private const string _keyUserOption = "USER_QUALITY_OPTION";

        public bool UserOptionEnable = true;

        public QualityTag QualitySimulate = QualityTag.NO_SUPPORT;

        /// <summary>
        /// Any value other than AUTOMATIC is returned as is by GetDeviceMemorySize, which then
        /// skips the hardware query.
        /// </summary>
        public MemorySizeTag MemorySizeSimulate = MemorySizeTag.AUTOMATIC;

        public UserOption option = UserOption.NONE;

        public UserGraphicsDevice GraphicsDevice = UserGraphicsDevice.NO_CARE;

        public bool OneSceneProject;

        private string _battleScenePath = string.Empty;

        private string _deviceSystemInfo;

        public void SetCustomQuality(QualityTag tag)
        {

        }

        public void DetectQuality()
        {
            if (PlayerPrefs.HasKey(_keyUserOption))
            {
                // The stored int is used directly as an index into the project's quality levels,
                // not as a UserOption or QualityTag value.
                int option = PlayerPrefs.GetInt(_keyUserOption);
                int qualityLevel = QualitySettings.GetQualityLevel();
                // When the saved level already matches the current one, control falls through to
                // device detection instead of returning.
                if (option != qualityLevel)
                {
                    QualitySettings.SetQualityLevel(option);
                    return;
                }
            }

            QualityTag quality = GetDeviceQuality();

            SetCustomQuality(quality);
        }

        public ScreenSizeTag GetDeviceScreenSize()
        {
            // Examples: 1920x1080 = 2,073,600 gives LARGE, 1280x720 = 921,600 gives MEDIUM, and
            // 800x480 = 384,000 gives LOW.
            int size = Screen.width * Screen.height;

            return (size >= (int)ScreenSizeTag.LARGE ? ScreenSizeTag.LARGE :
                    size >= (int)ScreenSizeTag.MEDIUM ? ScreenSizeTag.MEDIUM : ScreenSizeTag.LOW);
        }

        public MemorySizeTag GetDeviceMemorySize()
        {
            if (MemorySizeSimulate != MemorySizeTag.AUTOMATIC)
            {
                return MemorySizeSimulate;
            }
            int memory = SystemInfo.systemMemorySize;
            // A negative reading is treated as plenty of memory and gives LARGE.
            if (memory < 0)
                return MemorySizeTag.LARGE;

            // Examples: 2048 MB gives LARGE, 768 MB gives MEDIUM and 512 MB gives LOW.
            if (memory >= 1000) return MemorySizeTag.LARGE;
            else if (memory >= 700) return MemorySizeTag.MEDIUM;
            else return MemorySizeTag.LOW;
        }

        public QualityTag GetDeviceQuality()
        {
            // Only the Windows and macOS editors get HIGH. Android and every other platform get
            // MEDIUM, so this never returns LOW or NO_SUPPORT.
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsEditor:
                    return QualityTag.HIGH;
                case RuntimePlatform.OSXEditor:
                    return QualityTag.HIGH;
                case RuntimePlatform.Android:
                    return QualityTag.MEDIUM;
                default:
                    return QualityTag.MEDIUM;
            }
        }

        [ContextMenu("Get System Info")]
        public string GetDeviceSystemInfo()
        {
            // The text is built once, so the Profiler figures and other values stay as they were
            // at the first call. The ContextMenu attribute lets this run from the inspector.
            if (_deviceSystemInfo == null)
            {
                _deviceSystemInfo = " GetTotalAllocatedMemory: " + Profiler.GetTotalAllocatedMemory() +
                                    "\n GetTotalReservedMemory: " + Profiler.GetTotalReservedMemory() +
                                    "\n GetTotalUnusedReservedMemory: " + Profiler.GetTotalUnusedReservedMemory() +
                                    "\n OS: " + SystemInfo.operatingSystem +
                                    "\n ProcessorType: " + SystemInfo.processorType +
                                    "\n ProcessorCount: " + SystemInfo.processorCount +
                                    "\n SysMemSize: " + SystemInfo.systemMemorySize +
                                    "\n GraphicsMemSize: " + SystemInfo.graphicsMemorySize +
                                    "\n GraphicsDevName: " + SystemInfo.graphicsDeviceName +
                                    "\n GraphicsDevVendor: " + SystemInfo.graphicsDeviceVendor +
                                    "\n GraphicsDevID: " + SystemInfo.graphicsDeviceID +
                                    "\n GraphicsDevVendorID: " + SystemInfo.graphicsDeviceVendorID +
                                    "\n GraphicsDevVersion: " + SystemInfo.graphicsDeviceVersion +
                                    "\n GraphicsShaderLevel: " + SystemInfo.graphicsShaderLevel +
                                    "\n GraphicsPixelFillrate: " + SystemInfo.graphicsPixelFillrate +
                                    "\n SupportsShadows: " + SystemInfo.supportsShadows +
                                    "\n SupportsRenderTextures: " + SystemInfo.supportsRenderTextures +
                                    "\n SupportsImageEffects: " + SystemInfo.supportsImageEffects +
                                    "\n Supports3DTextures: " + SystemInfo.supports3DTextures +
                                    "\n SupportsComputeShaders: " + SystemInfo.supportsComputeShaders +
                                    "\n SupportsInstancing: " + SystemInfo.supportsInstancing +
                                    "\n SupportedRenderTargetCount: " + SystemInfo.supportedRenderTargetCount +
                                    "\n DeviceUniqueIdentifier: " + SystemInfo.deviceUniqueIdentifier +
                                    "\n DeviceName: " + SystemInfo.deviceName +
                                    "\n DeviceModel: " + SystemInfo.deviceModel +
                                    "\n SupportsAccelerometer: " + SystemInfo.supportsAccelerometer +
                                    "\n SupportsGyroscope: " + SystemInfo.supportsGyroscope +
                                    "\n SupportsLocationService: " + SystemInfo.supportsLocationService +
                                    "\n SupportsVibration: " + SystemInfo.supportsVibration +
                                    "\n SupportsVertexPrograms: " + SystemInfo.supportsVertexPrograms +
                                    "\n DeviceType: " + SystemInfo.deviceType;
            }
            Debug.Log(_deviceSystemInfo);
            return _deviceSystemInfo;
        }
    }
}
