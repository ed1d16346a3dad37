/*
 * Static read-only access to the fields of one lazily loaded ConfigData. Every property goes
 * through Config, which creates and loads the config on first use. The first access of any value
 * therefore triggers the Resources load, and the HTTP load if it is enabled. Most values are
 * returned as stored strings; the four IsUse flags are parsed to bool. ReloadConfigData replaces
 * the cached instance with a freshly loaded one.
 */
using Common;

namespace OBDATEC
{
public class ConfigManager
    {
        /// <summary>
        /// Cached config, null until the first property access or ReloadConfigData.
        /// </summary>
        private static ConfigData _config;

        public static string ServerIP
        {
            get
            {
                return Config.ConfigInfo.ServerIP;
            }
        }

        public static string Port
        {
            get
            {
                return Config.ConfigInfo.Port;
            }
        }

        public static string AppName
        {
            get
            {
                return Config.ConfigInfo.AppName;
            }
        }
        /// <summary>
        /// ResourceMode and LanguageMode come back already typed; ConfigDataExt.Save writes them
        /// back with ToString.
        /// </summary>
        public static ResourceModeType ResourceMode
        {
            get
            {
                return Config.ConfigInfo.ResourceMode;
            }
        }

        public static LanguageType LanguageMode
        {
            get
            {
                return Config.ConfigInfo.LanguageMode;
            }
        }

        public static string VersionID
        {
            get
            {
                return Config.ConfigInfo.VersionID;
            }
        }

        public static string FixVersionID
        {
            get
            {
                return Config.ConfigInfo.FixVersionID;
            }
        }


        /// <summary>
        /// Returned unparsed as strings, unlike the IsUse properties below.
        /// </summary>
        public static string IsAppleReview
        {
            get
            {
                return Config.ConfigInfo.IsAppleReview;
            }
        }

        public static string IsTrialVersion
        {
            get
            {
                return Config.ConfigInfo.IsTrialVersion;
            }
        }

        public static string IsMarketVersion
        {
            get
            {
                return Config.ConfigInfo.IsMarketVersion;
            }
        }

        public static string IsDebugVersion
        {
            get
            {
                return Config.ConfigInfo.IsDebugVersion;
            }
        }

        /// <summary>
        /// TryParse turns missing or unrecognised text into false: "True" gives true, while "yes",
        /// an empty string or null gives false.
        /// </summary>
        public static bool IsUseFello
        {
            get
            {
                bool tempResult;
                if (bool.TryParse(Config.ConfigInfo.IsUseFello, out tempResult))
                {
                    return tempResult;
                }
                return false;
            }
        }

        public static bool IsUseMetaps
        {
            get
            {
                bool tempResult;
                if (bool.TryParse(Config.ConfigInfo.IsUseMetaps, out tempResult))
                {
                    return tempResult;
                }
                return false;
            }
        }

        public static bool IsUseMGC
        {
            get
            {
                bool tempResult;
                if (bool.TryParse(Config.ConfigInfo.IsUseMGC, out tempResult))
                {
                    return tempResult;
                }
                return false;
            }
        }

        public static bool IsUseGarnorexDebug
        {
            get
            {
                bool tempResult;
                if (bool.TryParse(Config.ConfigInfo.IsUseGarnorexDebug, out tempResult))
                {
                    return tempResult;
                }
                return false;
            }
        }


        public static string AssetBundleUrl
        {
            get
            {
                return Config.ConfigInfo.AssetBundleUrl;
            }
        }

        public static string NewsHomePageUrl
        {
            get
            {
                return Config.ConfigInfo.NewsHomePageUrl;
            }
        }

        /// <summary>
        /// Kept as text; ConfigDataExt.Load parses this same value with Boolean.Parse to decide
        /// whether to load over HTTP.
        /// </summary>
        public static string LoadFromHTTP
        {
            get
            {
                return Config.ConfigInfo.LoadFromHTTP;
            }
        }

        public static string SetupCommand
        {
            get
            {
                return Config.ConfigInfo.SetupCommand;
            }
        }

        public static string ConnectionType
        {
            get
            {
                return Config.ConfigInfo.ConnectionType;
            }
        }

        public static string NeedTutorial
        {
            get
            {
                return Config.ConfigInfo.NeedTutorial;
            }
        }

        private static ConfigData Config
        {
            get
            {
                // On first access the config is created and loaded. If Load returns early because
                // the asset is missing, the instance is still cached and the load is not retried.
                if (null == _config)
                {
                    _config = new ConfigData();
                    _config.Load();
                }

                return _config;
            }
        }

        /// <summary>
        /// Always builds and loads a new instance, so values read afterwards reflect the current
        /// file and the HTTP config if it is enabled.
        /// </summary>
        public static void ReloadConfigData()
        {
            _config = new ConfigData();
            _config.Load();
        }
    }
}
