using UnityEngine;
using com.SoltaTra.Model;

/// <summary>
/// The start, on "Main Camera": settings and the sound player, then the app info; once it has come
/// (or failed), the guide page or straight on to the chapter menu.
/// </summary>
public class Starter : MonoBehaviour
{
    void Awake()
    {
        StorageHelper.Key = ConfigHelper.Key;
        APIQueryHelper.UrlPrefix = ConfigHelper.ApiUrl;

        SoundPlayer soundPlayer = gameObject.AddComponent<SoundPlayer>();
        soundPlayer.shotAudio = gameObject.AddComponent<AudioSource>();
        soundPlayer.musicAudio = gameObject.AddComponent<AudioSource>();
    }

    void Start()
    {
        EarlyLearningHelper.QueryEarlyLearningInfo(ShowGuidePage);
    }

    /// <summary>
    /// Without the guide page's prefab the app goes on as the guide page does when it ends.
    /// </summary>
    void ShowGuidePage()
    {
        GameObject guidePage = new LocalResources("Contents").TryGetGameObject("GuidePage");
        if (guidePage)
        {
            Instantiate(guidePage);
        }
        else
        {
            gameObject.AddComponent<ChapterView>();
            if (!EarlyLearningHelper.IsLatestVersion && EarlyLearningHelper.NeedUpdateTips)
            {
                gameObject.AddComponent<UpdateDialogBox>();
            }
        }
    }
}
