/*
 * Keeps a two-slot launcher loaded with a randomly colored piece and fires that color into a
 * clicked column. ShowUpOrDown picks a color, puts its picture on the upper or lower slot in turn,
 * and fades it in. Update raycasts each left click. When the hit object's parent is
 * "ClickPosition" and play allows it, Update sets the piece system's firing flag and fires into
 * the column named by the hit object. ShootPiece passes the last picked color to PieceSystem and
 * fades both slots out. Start must run before the first load, because it looks up both slot
 * objects.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Ammo : MonoBehaviour
{
	RaycastHit hit;
	//子弹装置
	GameObject ammoUp;
	//向上的子弹
	GameObject ammoDown;
	//向下的子弹
	public static Ammo Instance;
	/// <summary>
	/// Overwritten by each Getasset call, so a shot always uses the most recently loaded color.
	/// </summary>
	int rIndex;
	//子弹的随机颜色索引
	bool UpOrDown = true;
    //是否向上
    float loadAmmoTime = 0.5f;
    //载入子弹的时间
    assetsM tempAssetsM = new assetsM ();
    //子弹装置上的图片（实时）

    void Start ()
	{
		Instance = this;
		ammoUp = GameObject.Find ("WipeOutBlock/Ammo/readyUp");
		ammoDown = GameObject.Find ("WipeOutBlock/Ammo/readyDown");
	}

	public void wait ()
	{
		ShowUpOrDown ();
	}

	public void ShootPiece (int c_column)
	{
		PieceSystem.Instance.GetFirePiece (c_column, rIndex);
		iTween.ColorTo (ammoUp, new Color (1, 1, 1, 0), loadAmmoTime);
		//隐藏子弹装置上的图片
		iTween.ColorTo (ammoDown, new Color (1, 1, 1, 0), loadAmmoTime);
	}

	/// <summary>
	/// 装置显示
	/// </summary>
	public void ShowUpOrDown ()
	{
		if (UpOrDown) //如果为真
		{
			ammoUp.GetComponent<Renderer> ().material.mainTexture = Getasset ().picture;
			iTween.ColorTo (ammoUp, new Color (1, 1, 1, 1), loadAmmoTime);
			//显示子弹装置上的图片
		} else {
			ammoDown.GetComponent<Renderer> ().material.mainTexture = Getasset ().picture;
			iTween.ColorTo (ammoDown, new Color (1, 1, 1, 1), loadAmmoTime);
		}
		// Flips the slot, so the next load alternates to the other slot.
		UpOrDown = !UpOrDown; //（布尔值取反，设置成非向上，此次载入不用）
	}
	//获取子弹资源
	assetsM Getasset ()
	{
		// The integer overload excludes the maximum: with SetRandomNum 5 the index is 0 to 4.
		rIndex = Random.Range (0, GameAttribute.SetRandomNum);
		//载入子弹的随机数
		tempAssetsM = PieceSystem.Instance.assetHashTable [rIndex] as assetsM;
		//获取资源
		return tempAssetsM;
	}
	//复位
	public void IReset ()
	{
		UpOrDown = true;
	}

	void Update ()
	{
		if (Input.GetMouseButtonDown (0) && CHInput.Raycast (WipeOutBlock.Instance.MyCamera, out hit, 100.0f)) //如果鼠标点击
		{
			if (hit.transform.parent.name == "ClickPosition") {
				if (!PieceSystem.Instance.loadingComplete || GameAttribute.Pause || GameAttribute.Deaded || PieceSystem.Instance.sliding || PieceSystem.Instance.firing) //如果不允许点击
				{
					return;
				}
				PieceSystem.Instance.firing = true; //正在发射中
				// The column comes from the hit object's name, so that name must parse as an
				// integer or int.Parse throws.
				Shoot (int.Parse (hit.transform.name));
			}
		}
	}

	public void Shoot (int c_columnID)
	{
		ShootPiece (c_columnID);
		//发射子弹
        SoundPlayer.Player.PlayOneShot(WipeOutBlock.Instance.GameRes.GetObject<AudioClip>("audio/fire"), false);
    }
}
