/*
 * Hosts the game scene. It loads the level prefab, finds its named parts and gives PieceSystem its
 * resources. PieceSystem calls back into it for the ready-go sequence, the fire and explosion
 * frame animations, picture choices and the cannon charge display. The hourglass drains on a
 * timer; when it is empty and firing is false, it adds a new row and restarts itself. Close tears
 * the game down and clears the shared static instances.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One picture choice. The picture path is built from the set and the mark, so pieces with equal
/// marks show the same texture.
/// </summary>
public class assetsM
{
    public int mark;
    public Texture picture;
    public Texture[] explosions;
}

public class WipeOutBlock : MonoBehaviour, IGame
{
    private CHResources gameRes;

    public CHResources GameRes
    {
        get { return gameRes; }
    }
    private GUIStyle returnStyle;

    private CHScreen screen;
    [HideInInspector]
    public Camera MyCamera;
    private GameObject fireAniObj;

    private GameObject mark;

    private GameObject readyGo;
    private GameObject waterObj;
    private GameObject turnObj;
    private GameObject cannon;
    private GameObject cannonOffset;
    private GameObject myChildC;
    private GameObject myChildCMark;

    private bool blink = false;

    public void InitChapterInfo(int chapterId, CHResources chapterRes, CHResources gameRes)
    {
        // Init sets Instance, so it must run before PieceSystem.Start reads GameRes through it.
        this.gameRes = gameRes;
        Init();
    }

    public static WipeOutBlock Instance;
    private Texture[] readyGoTextures;
    private float uvY = 0.5f;

    private void Init()
    {
        Instance = this;
        screen = new CHScreen();
        screen.Height = screen.IsPhone ? 1200 : 1536;
        returnStyle = new GUIStyle();
        returnStyle.normal.background = new LocalResources("Interface").GetTexture2D("return");

        GameObject game = Instantiate(gameRes.GetObject<GameObject>("WipeOutBlock"));
        // Renaming drops the "(Clone)" suffix, so the "WipeOutBlock/..." paths used by
        // GameObject.Find here and in PieceSystem resolve.
        game.name = "WipeOutBlock";
        game.transform.parent = this.transform;
        Number.Instance.Init();

        fireAniObj = GameObject.Find("WipeOutBlock/CannonForOffset/fireAni");
        mark = GameObject.Find("WipeOutBlock/UI/Mark");
        readyGo = GameObject.Find("WipeOutBlock/UI/readyGo");

        GameObject.Find("WipeOutBlock/Environment/Monitoring/DeadMotor").AddComponent<Monitoring>();
        GameObject.Find("WipeOutBlock/Environment/Monitoring/WarningMotor").AddComponent<Monitoring>();

        waterObj = GameObject.Find("WipeOutBlock/shalou/shui");
        turnObj = GameObject.Find("WipeOutBlock/shalou/RotSet");


        cannon = GameObject.Find("WipeOutBlock/CannonForOffset");
        // _CannonForOffset is the copy that Update keeps at the real cannon's rotation and scale.
        cannonOffset = GameObject.Find("WipeOutBlock/_CannonForOffset");

        myChildC = GameObject.Find("WipeOutBlock/_CannonForOffset/C");
        myChildC.GetComponent<Renderer>().material.shader = Shader.Find("Depth Mask");
        myChildCMark = GameObject.Find("WipeOutBlock/_CannonForOffset/CMark");

        MyCamera = GameObject.Find("WipeOutBlock/Main Camera").GetComponent<Camera>();
    }
    private void OnGUI()
    {
        screen.Recalc();
        screen.Height = screen.IsPhone ? 960 : 1536;
        if (GUI.Button(screen.CanvasRect(0, 0, 218, 168), string.Empty, returnStyle)
            || Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Escape)
        {
            Close();
        }
    }

    public void Close()
    {
        SoundPlayer.Player.Stop();
        SoundPlayer.Player.musicAudio.clip = null;
        // timeScale may still be 0.4 if a super kill was under way.
        Time.timeScale = 1f;
        GameController.Instance.GameReset();
        SoundPlayer.Player.Click();
        // Static instances are cleared so nothing reaches the destroyed objects.
        PieceSystem.Instance = null;
        Ammo.Instance = null;
        Number.Instance = null;
        GameController.Instance = null;
        WipeOutBlock.Instance = null;
        FindObjectOfType<GameView>().enabled = true;
        Destroy(gameObject);
        
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Shows or hides the cannon fire animation
    /// </summary>
    /// <param name="open">	True is on </param>
    public void Fire(bool open)
    {
        fireAniObj.GetComponent<Renderer>().enabled = open;
        if (open)
        {
            // It is started by name so that Fire(false) can stop it by name.
            StartCoroutine("IFire");
        }
        else
        {
            StopCoroutine("IFire");
        }
    }
    private IEnumerator IFire()
    {
        Texture[] aniTexture = gameRes.LoadAll<Texture>("fire");
        // Shows one texture every 0.1 s, then hides the renderer by itself.
        for (int i = 0; i < aniTexture.Length; )
        {
            fireAniObj.GetComponent<Renderer>().material.mainTexture = aniTexture[i++];
            yield return new WaitForSeconds(0.1f);
        }
        fireAniObj.GetComponent<Renderer>().enabled = false;

    }

    public void Explosion(GameObject explosionObj, bool open)
    {
        explosionObj.GetComponent<Renderer>().enabled = open;
        if (open)
        {
            StartCoroutine("IExplosion", explosionObj);
        }
        else
        {
            StopCoroutine("IExplosion");
        }
    }
    private IEnumerator IExplosion(GameObject explosionObj)
    {
        Texture[] aniTexture = gameRes.LoadAll<Texture>("Explosion");
        for (int i = 0; i < aniTexture.Length; )
        {

            explosionObj.GetComponent<Renderer>().material.mainTexture = aniTexture[i++];
            yield return new WaitForSeconds(0.08f);
        }
        explosionObj.GetComponent<Renderer>().enabled = false;

    }

    public void ForNumber(GameObject numObj, int num)
    {
        Texture[] numTex = gameRes.LoadAll<Texture>("Texture/top/Number");
        // The number is padded to five digits, and child "0" gets the last digit. For example,
        // 1234 becomes "01234", and children 0 to 4 show 4, 3, 2, 1, 0.
        string digits = num.ToString("00000");
        for (int i = 0; i < 5; i++)
        {
            numObj.transform.FindChild(i.ToString()).GetComponent<Renderer>().material.mainTexture = numTex[int.Parse(digits.Substring(4 - i, 1))];
        }
    }

    /// <summary>
    /// Shows the mask and the ready sign
    /// </summary>
    public void DoMark()
    {
        mark.SetActive(true);
        readyGo.SetActive(true);
    }
    /// <summary>
    /// my_ready_go
    /// </summary>
    public void DoReadyGo()
    {
        StartCoroutine(DoAni());
        SoundPlayer.Player.PlayOneShot(WipeOutBlock.Instance.GameRes.GetObject<AudioClip>("audio/ready_go"), false);
    }

    private IEnumerator DoAni()
    {
        readyGoTextures = gameRes.LoadAll<Texture>("Texture/readygo");
        // Shows texture 1 and then texture 0, for 0.5 s each with a pop-in scale. Texture 2 is set
        // afterwards, so the set needs at least three textures.
        for (int i = 1; i >= 0; i--)
        {
            iTween.ScaleFrom(readyGo, Vector3.zero, 0.2f);
            readyGo.GetComponent<Renderer>().material.mainTexture = readyGoTextures[i];
            yield return new WaitForSeconds(0.5f);
        }
        mark.SetActive(false);
        readyGo.SetActive(false);
        readyGo.GetComponent<Renderer>().material.mainTexture = readyGoTextures[2];
    }

    public assetsM CalcLoadAsset(int c_sortIndex)
    {
        // Integer Random.Range excludes its upper bound, hence the + 1, so marks run from 1 to
        // RandomMax[c_sortIndex].
        int _randomMarkIndex = Random.Range(1, GameAttribute.RandomMax[c_sortIndex] + 1);
        return new assetsM { mark = _randomMarkIndex, picture = gameRes.GetTexture("picture/" + c_sortIndex + "/" + _randomMarkIndex) };
    }
    private IEnumerator Hourglass()
    {
        while (uvY > 0)
        {
            // Draining 0.5 takes (LevelMax + 1 - 0.5 * LevelInt) / 2.5 seconds of scaled time. For
            // example, a divisor of 9 empties in 3.6 s.
            uvY -= (0.5f / (GameAttribute.LevelMax + 1 - GameAttribute.LevelInt * 0.5f)) * Time.deltaTime * 2.5f;
            waterObj.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0.8f * Time.time % 1, uvY));
            yield return 0;
        }
        uvY = 0.5f;
        waterObj.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0.8f * Time.time % 1, uvY));
        // No row is added while a shot is still resolving.
        while (PieceSystem.Instance.firing)
        {
            yield return 0;
        }

        iTween.RotateTo(turnObj, new Vector3(turnObj.transform.eulerAngles.x + 180, turnObj.transform.eulerAngles.y, turnObj.transform.eulerAngles.z), 1.0f);

        //plus 1 line
        GameAttribute.RowIndex++;
        PieceSystem.Instance.AddLayer();
        // It restarts by name so that StopHourglass can stop the loop.
        StartCoroutine("Hourglass");
    }
    public void StopHourglass()
    {
        StopCoroutine("Hourglass");
    }
    public void StartHourglass()
    {
        StartCoroutine("Hourglass");
    }
    public void ResetHourglass()
    {
        uvY = 0.5f;
        waterObj.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0.8f * Time.time % 1, uvY));
    }

    void Update()
    {
        if (blink)
        {
            // PingPong over 4 * Time.time fades the alpha from 0 to 1 and back every 0.5 s.
            myChildCMark.GetComponent<Renderer>().material.color = new Color(1, 1, 1, Mathf.PingPong(4 * Time.time, 1));
        }
        // Mirrors the tweens and LookAt on the real cannon onto the offset copy every frame.
        cannonOffset.transform.localEulerAngles = cannon.transform.localEulerAngles;
        cannonOffset.transform.localScale = cannon.transform.localScale;
    }

    public void CannonEnergy(int c_currKillScore)
    {
        // Each charge point pushes C 0.2 units along z. For example, the starting 30 puts it at z
        // 11.
        myChildC.transform.localPosition = new Vector3(0, 1, 5 + c_currKillScore * 0.2f);
        if (c_currKillScore >= GameAttribute.KillScoreMax)
        {
            blink = true;
        }
        else if (blink)
        {
            blink = false;
            myChildCMark.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 1);
        }
    }

    public void CannonReset()
    {
        blink = false;
        CannonEnergy(0);
    }

}
