using System;
using com.SoltaTra.Model;
using UnityEngine;

/// <summary>
/// The app info from the last get_info reply, kept with StorageHelper, and the version check.
/// </summary>
public class EarlyLearningHelper
{
    static Basics basics;

    /// <summary>
    /// Cleared when the user declines an update, and kept with PlayerPrefs, so the tips at start stop.
    /// </summary>
    public static bool NeedUpdateTips
    {
        get { return PlayerPrefs.GetString("NeedUpdateTips", "1") == "1"; }
        set { PlayerPrefs.SetString("NeedUpdateTips", value ? "1" : "0"); PlayerPrefs.Save(); }
    }

    static EarlyLearningHelper()
    {
        basics = StorageHelper.Read<EarlyLearningInfo>("earlyLearningInfo").Basics;
        if (basics == null)
        {
            basics = new Basics();
        }
    }

    public static Basics Basics
    {
        get { return basics; }
    }

    /// <summary>
    /// True until a reply names a later version than this app's.
    /// </summary>
    public static bool IsLatestVersion
    {
        get { return string.IsNullOrEmpty(basics.LatestVersion) || new Version(ConfigHelper.Version) >= new Version(basics.LatestVersion); }
    }

    /// <summary>
    /// Fetches the app info; a reply replaces Basics and the contents and is saved. The callback
    /// runs either way, after a failure with what was kept.
    /// </summary>
    public static void QueryEarlyLearningInfo(Action callback)
    {
        APIQueryHelper.QueryEarlyLearningInfo((info) => {
            if (info != null && info.Basics != null)
            {
                basics = info.Basics;
                StorageHelper.Save(info, "earlyLearningInfo");
                ContentsHelper.Update(info);
            }
            callback();
        }, basics.Flag);
    }
}
