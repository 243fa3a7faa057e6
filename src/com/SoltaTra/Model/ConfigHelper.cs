using LitJson;
using UnityEngine;

namespace com.SoltaTra.Model
{
    /// <summary>
    /// The app's settings: fixed values from Resources/Settings.json, the device's own, and the
    /// switches and counters kept with PlayerPrefs.
    /// </summary>
    public class ConfigHelper
    {
        private static JsonData settings;

        private static string Setting(string name)
        {
            if (settings == null)
            {
                settings = JsonMapper.ToObject(Resources.Load<TextAsset>("Settings").text);
            }
            return settings.ContainsKey(name) ? settings[name].ToString() : string.Empty;
        }

        public static string ApiUrl
        {
            get { return Setting("ApiUrl"); }
        }

        public static string Key
        {
            get { return Setting("Key"); }
        }

        /// <summary>
        /// The channel is never empty: an empty one would be found in any list of free channels.
        /// </summary>
        public static string Source
        {
            get
            {
                string source = Setting("Source");
                return string.IsNullOrEmpty(source) ? "default" : source;
            }
        }

        public static string Version
        {
            get { return Setting("Version"); }
        }

        public static string DeviceId
        {
            get { return SystemInfo.deviceUniqueIdentifier; }
        }

        public static string DeviceModel
        {
            get { return SystemInfo.deviceModel; }
        }

        public static string Platform
        {
            get { return Application.platform.ToString(); }
        }

        /// <summary>
        /// Whole seconds of use since the app started.
        /// </summary>
        public static string UsageTime
        {
            get { return ((int)StarterHelper.Duration).ToString(); }
        }

        /// <summary>
        /// Opened chapter ids, each written as "_" and the id.
        /// </summary>
        public static string Clicks
        {
            get { return PlayerPrefs.GetString("Clicks", string.Empty); }
            set { PlayerPrefs.SetString("Clicks", value); PlayerPrefs.Save(); }
        }

        public static string BackgroundMusicSwitch
        {
            get { return PlayerPrefs.GetString("BackgroundMusicSwitch", "1"); }
            set { PlayerPrefs.SetString("BackgroundMusicSwitch", value); PlayerPrefs.Save(); }
        }

        public static string WipeOutBlockMusicSwitch
        {
            get { return PlayerPrefs.GetString("WipeOutBlockMusicSwitch", "1"); }
            set { PlayerPrefs.SetString("WipeOutBlockMusicSwitch", value); PlayerPrefs.Save(); }
        }
    }
}
