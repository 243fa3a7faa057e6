/*
 * Runs the block board. Rows of eight pieces slide in from the back, and the player fires one
 * piece at a time into a column. A landed piece either sets off a bomb next to it or clears a
 * connected group of pieces with the same picture. Every live piece sits in PieceTable under a
 * "row-col" key, and each PieceAtt keeps its target Position apart from its tweened transform. A
 * shot goes GetFirePiece, AddAmmoPiece, CannonRotZero, CheckBomb, then DestroyPieceTen or
 * CheckMark, CheckDis and DestroyPiece, and each destroy path clears firing when it ends.
 * currKillScore charges the cannon, and once it reaches KillScoreMax the next shot clears the
 * whole board instead.
 */
using UnityEngine;
using System.Collections;

public class PieceSystem : MonoBehaviour
{
    private Texture bombTexture;
    private GameObject Cannon;
    private GameObject Spawn;
    
    [HideInInspector] public bool loadingComplete;
    [HideInInspector] public bool firing;
    [HideInInspector] public bool sliding;
    public static PieceSystem Instance;

    /// <summary>
    /// Holds SetRandomNum picture assets keyed from 0 upward, and PieceInit looks pieces up here by
    /// index. Each mark is drawn at random, so several indices may share one mark.
    /// </summary>
    public Hashtable assetHashTable = new Hashtable();
    /// <summary>
    /// Every piece on the board, keyed "row-col". Adding a second piece with the same key throws,
    /// so the row index must move on between rows.
    /// </summary>
    private Hashtable PieceTable = new Hashtable();
    private GameObject piecePrefab;
    private bool isInit = true;
    private int ammoIDRow;
    /// <summary>
    /// Z of the frontmost piece in the fired column. It is left at 37 for an empty column, and
    /// AddAmmoPiece places the shot 9 units in front of it.
    /// </summary>
    private float min = 1000f;
    private float allMin = 1000f;
    private int columnPieceCount;
    /// <summary>
    /// Cannon charge. It starts at 30, grows by combo after each mark check and is zeroed by the
    /// super kill.
    /// </summary>
    private int currKillScore = 30;
    private bool bombHit;
    /// <summary>
    /// matchGroup collects the connected same-mark group found by CheckDis, and sameMarkPieces
    /// holds every other piece with the landed piece's mark. CheckMark clears both each time it
    /// runs.
    /// </summary>
    private Hashtable matchGroup = new Hashtable();
    private Hashtable sameMarkPieces = new Hashtable();
    /// <summary>
    /// Recursion counters for CheckDis. They are never reset; they only need to be equal whenever
    /// no CheckDis call is active.
    /// </summary>
    private int checkDisEntered;
    private int checkDisExited;
    private bool existed;
    private int combo = 1;

    /// <summary>
    /// Snapshots of the pieces to blow up, so ExplosionAni can remove them from PieceTable without
    /// changing a table it is enumerating.
    /// </summary>
    private Hashtable bombTen = new Hashtable();
    private Hashtable bombAll = new Hashtable();


    private void Start()
    {
        Instance = this;
        // loadAsset runs up to its first yield right here, before piecePrefab is set. PieceInit is
        // only reached after that yield, by which time the lines below have run.
        StartCoroutine(loadAsset());
        piecePrefab = WipeOutBlock.Instance.GameRes.GetObject<GameObject>("Prefab/piece");
        bombTexture = WipeOutBlock.Instance.GameRes.GetObject<Texture>("Texture/bomb");
        Cannon = GameObject.Find("WipeOutBlock/CannonForOffset");
        Spawn = GameObject.Find("WipeOutBlock/CannonForOffset/spawn");
    }

    public IEnumerator loadAsset()
    {
        WipeOutBlock.Instance.DoMark();

        assetHashTable.Clear();
        // One picture set is chosen for the whole round, and every asset draws its mark from that
        // set.
        int sortIndex = Random.Range(0, GameAttribute.RandomMax.Length);
        for (int i = 0; i < GameAttribute.SetRandomNum; i++)
        {
            assetHashTable.Add(i, WipeOutBlock.Instance.CalcLoadAsset(sortIndex));
        }
        yield return 0;
        Ammo.Instance.wait();
        StartCoroutine(ComeInPiece(GameAttribute.RowIndex));
        // The half second matches the row slide time before the ready-go sequence starts.
        yield return new WaitForSeconds(0.5f);
        WipeOutBlock.Instance.DoReadyGo();
    }

    /// <summary>
    /// Come in block
    /// </summary>
    /// <param name="c_row">identification row</param>
    private IEnumerator ComeInPiece(int c_row)
    {
        sliding = true;
        //sing the row of every blocks already exist
        if (PieceTable.Count > 0)
        {
            // Each existing piece moves one row slot, 9 units lower in z. Its target is updated at
            // once, so shots fired during the tween aim at the new slot.
            foreach (DictionaryEntry eachValue in PieceTable)
            {
                PieceAtt _pieceAtt = (PieceAtt)eachValue.Value;
                _pieceAtt.Position = new Vector3(_pieceAtt.Position.x, -8f, _pieceAtt.Position.z - 9f);
                iTween.MoveTo(_pieceAtt.PieceObj, _pieceAtt.Position, 0.5f);
            }
        }
        // _haveBomb is 0 with a chance of one in BombShowInt. In that case exactly one of the
        // eight new pieces is a bomb.
        int _haveBomb = Random.Range(0, GameAttribute.BombShowInt);
        //show the position of bomb 
        int _bombPosIndex = Random.Range(0, 8);
        for (int i = 0; i < 8; i++)
        {
            int rIndex = Random.Range(0, GameAttribute.SetRandomNum);
            PieceAtt _pieceAtt;
            if (_haveBomb == 0 && i == _bombPosIndex)
            {
                _pieceAtt = PieceInit(c_row, i, rIndex, true);
            }
            else
            {
                _pieceAtt = PieceInit(c_row, i, rIndex, false);
            }
            // Columns are 9 units apart from x = -31.5, so column 7 sits at 31.5. The piece starts
            // at z 37 and slides to the newest row slot at 28 while fading in from alpha 0.
            _pieceAtt.PieceObj.transform.position = new Vector3(-31.5f + 9 * i, -8f, 37f);
            _pieceAtt.Position = new Vector3(-31.5f + 9 * i, -8f, 28f);
            iTween.MoveTo(_pieceAtt.PieceObj, _pieceAtt.Position, 0.5f);
            iTween.FadeTo(_pieceAtt.PieceObj, 1f, 0.5f);
            PieceTable.Add(c_row + "-" + i, _pieceAtt);
        }
        SoundPlayer.Player.PlayOneShot(WipeOutBlock.Instance.GameRes.GetObject<AudioClip>("audio/newRow"), false);
        yield return new WaitForSeconds(0.5f);
        sliding = false;
        // Only the first call after a reset chains a second row at once, so the board opens with
        // two rows. It then shows the starting charge of 30 and starts the hourglass.
        if (isInit)
        {
            isInit = false;
            //each arrive is a line 
            GameAttribute.RowIndex++;
            StartCoroutine(ComeInPiece(GameAttribute.RowIndex));
            //Number of default kills
            WipeOutBlock.Instance.CannonEnergy(currKillScore);
            loadingComplete = true;
            WipeOutBlock.Instance.StartHourglass();
        }
    }
    /// <summary>
    /// init
    /// </summary>
    /// <param name="c_row"> linehao </param>
    /// <param name="c_col"> lielhao </param>
    /// <param name="c_tableIndex"> index of the asset in assetHashTable </param>
    /// <param name="c_haveBomb"> if have bomb </param>
    /// <returns> the new piece </returns>
    private PieceAtt PieceInit(int c_row, int c_col, int c_tableIndex, bool c_haveBomb)
    {
        PieceAtt _pieceAtt = new PieceAtt();
        _pieceAtt.PieceObj = Instantiate(piecePrefab);
        // Alpha 0 lets ComeInPiece or CannonRotZero fade the piece in.
        _pieceAtt.PieceObj.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0f);
        // Child 0 is the explosion sprite. It stays hidden until WipeOutBlock.Explosion turns its
        // renderer on.
        _pieceAtt.PieceObj.transform.GetChild(0).GetComponent<Renderer>().enabled = false;
        _pieceAtt.PieceObj.transform.parent = gameObject.transform;
        // The ID array also serves as the piece's identity, because CheckMark and JudgeExist
        // compare these arrays by reference.
        _pieceAtt.ID = new int[2] { c_row, c_col };
        // The asset is looked up even for a bomb, whose Explosions still come from it.
        assetsM _assetsM = assetHashTable[c_tableIndex] as assetsM;
        if (c_haveBomb)
        {
            _pieceAtt.pieceType = PieceType.Bomb;
            // Drawn marks start at 1, so -1 never matches one and a bomb never joins a match
            // group.
            _pieceAtt.Mark = -1;
            _pieceAtt.pieceTexture = bombTexture;
            _pieceAtt.PieceObj.name = "bomb";
        }
        else
        {
            _pieceAtt.pieceType = PieceType.Null;
            _pieceAtt.Mark = _assetsM.mark;
            _pieceAtt.pieceTexture = _assetsM.picture;
            _pieceAtt.PieceObj.name = "[" + c_row + "," + c_col + "]";
        }
        _pieceAtt.Explosions = _assetsM.explosions;
        // The picture goes on the second material slot.
        _pieceAtt.PieceObj.GetComponent<Renderer>().materials[1].mainTexture = _pieceAtt.pieceTexture;
        return _pieceAtt;
    }

    /// <summary>
    /// add 1 line
    /// </summary>
    public void AddLayer()
    {
        // This uses the current RowIndex, so the caller must raise it first, as Hourglass does, or
        // the new keys clash with the newest row.
        StartCoroutine(ComeInPiece(GameAttribute.RowIndex));
    }

    /// <summary>
    /// fire!
    /// </summary>
    /// <param name="c_columnID">The selected column</param>
    /// <param name="c_ammoHtIndex">The index of the hashTable where the ammo is</param>

    public void GetFirePiece(int c_columnID, int c_ammoHtIndex)
    {
        // A full charge replaces the shot with the board-wide super kill.
        if (currKillScore >= GameAttribute.KillScoreMax)
        {
            StartCoroutine(supkillEffect());
            return;
        }
        // 37 is one slot behind the newest row at 28, so an empty column makes the shot land at 37
        // - 9 = 28.
        min = 37f;

        // Finds the smallest z in the column, which is the frontmost and oldest piece. For
        // example, pieces at 28 and 19 give a min of 19.
        foreach (DictionaryEntry myDictionaryEntry in PieceTable)
        {
            PieceAtt pieceAtt = (PieceAtt)myDictionaryEntry.Value;
            if (pieceAtt.ID[1] == c_columnID)
            {
                columnPieceCount++;
                if (pieceAtt.Position.z < min)
                {
                    min = pieceAtt.Position.z;

                }
            }
        }
        if (allMin > min)
        {
            allMin = min;
        }
        if (columnPieceCount == 0)
        {
            // s Click column
            AddAmmoPiece(GameAttribute.RowIndex, c_columnID, c_ammoHtIndex);
            allMin = min;
        }
        else
        {
            foreach (DictionaryEntry myDictionaryEntry in PieceTable)
            {
                PieceAtt pieceAtt = (PieceAtt)myDictionaryEntry.Value;
                // Rows are 9 z units apart, and a row's index rises by one for each newer row. So
                // the slot in front of the piece at min is row ammoIDRow - 1.
                if (pieceAtt.Position.z == min && pieceAtt.ID[1] == c_columnID)
                {
                    ammoIDRow = pieceAtt.ID[0];
                    AddAmmoPiece(ammoIDRow - 1, c_columnID, c_ammoHtIndex);
                    columnPieceCount = 0;
                    break;
                }
            }

        }

    }

    private IEnumerator supkillEffect()
    {
        yield return new WaitForSeconds(0.2f);
        // At timeScale 0.4, each WaitForSeconds below lasts 2.5 times as long in real time; for
        // example, the final 0.8 s wait takes 2 s.
        Time.timeScale = 0.4f;
        iTween.ScaleFrom(Cannon, new Vector3(1.4f, 1f, 0.5f), 0.5f);
        yield return 0;
        WipeOutBlock.Instance.Fire(true);
        Ammo.Instance.ShowUpOrDown();
        yield return new WaitForSeconds(0.2f);
        iTween.ShakePosition(WipeOutBlock.Instance.MyCamera.gameObject, new Vector3(1f, 1f, 1f), 0.5f);
        DestroyPieceAll();
        yield return new WaitForSeconds(0.4f);
        WipeOutBlock.Instance.Fire(false);
        yield return new WaitForSeconds(0.8f);
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Shooting the pieces
    /// </summary>
    /// <param name="c_row">target row</param>
    /// <param name="c_col">target column</param>
    /// <param name="c_ammoHtIndex">index of the asset in assetHashTable</param>
    private void AddAmmoPiece(int c_row, int c_col, int c_ammoHtIndex)
    {
        PieceAtt _pieceAtt = PieceInit(c_row, c_col, c_ammoHtIndex, false);
        //The initial position of the shooting
        _pieceAtt.PieceObj.transform.position = Spawn.transform.position;
        _pieceAtt.pieceType = PieceType.Null;
        // The target slot is one row in front of min, at the column's x.
        _pieceAtt.Position = new Vector3(-31.5f + 9 * c_col, -8f, min - 9f);
        // The collider stays off until CannonRotZero lands the piece.
        _pieceAtt.PieceObj.GetComponent<BoxCollider>().enabled = false;
        _pieceAtt.PieceObj.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
        // The cannon turns to face the target. CannonRotZero turns it back to zero after the shot.
        Cannon.transform.LookAt(_pieceAtt.Position);
        StartCoroutine(CannonRotZero(_pieceAtt, _pieceAtt.Position));
    }

    private IEnumerator CannonRotZero(PieceAtt c_pieceAtt, Vector3 c_target)
    {
        yield return new WaitForSeconds(0.2f);
        iTween.ScaleFrom(Cannon, new Vector3(1.4f, 1f, 0.5f), 0.5f);
        yield return new WaitForSeconds(0.2f);
        Ammo.Instance.ShowUpOrDown();
        iTween.ScaleTo(c_pieceAtt.PieceObj, new Vector3(9f, 9f, 1f), 0.2f);
        iTween.MoveTo(c_pieceAtt.PieceObj, c_target, 0.5f);
        iTween.FadeTo(c_pieceAtt.PieceObj, 1f, 0.5f);
        yield return new WaitForSeconds(0.2f);
        iTween.RotateTo(Cannon, Vector3.zero, 0.3f);
        yield return new WaitForSeconds(0.3f);
        // The piece joins PieceTable only after landing, about 0.9 s after firing, so searches run
        // in between do not see it.
        c_pieceAtt.PieceObj.GetComponent<BoxCollider>().enabled = true;
        PieceTable.Add(c_pieceAtt.ID[0] + "-" + c_pieceAtt.ID[1], c_pieceAtt);
        CheckBomb(c_pieceAtt);
    }

    private void CheckBomb(PieceAtt c_pieceAtt)
    {
        bombHit = false;
        foreach (DictionaryEntry myDictionaryEntry in PieceTable)
        {
            PieceAtt _pieceAtt = (PieceAtt)myDictionaryEntry.Value;
            // Only the four orthogonal neighbours count: same column and one row away, or same row
            // and one column away.
            if ((c_pieceAtt.ID[1] == _pieceAtt.ID[1] && Mathf.Abs(c_pieceAtt.ID[0] - _pieceAtt.ID[0]) == 1)
                || (c_pieceAtt.ID[0] == _pieceAtt.ID[0] && Mathf.Abs(c_pieceAtt.ID[1] - _pieceAtt.ID[1]) == 1))
            {
                if (_pieceAtt.pieceType == PieceType.Bomb)
                {
                    bombHit = true;
                    // Only the first bomb found is set off, and the mark check is skipped for this
                    // shot.
                    DestroyPieceTen(_pieceAtt.ID[0], _pieceAtt.ID[1]);
                    break;
                }
            }
        }
        if (!bombHit)
        {
            CheckMark(c_pieceAtt);
        }
    }

    private void CheckMark(PieceAtt c_pieceAtt)
    {
        sameMarkPieces.Clear();
        matchGroup.Clear();
        matchGroup.Add(c_pieceAtt.ID[0] + "-" + c_pieceAtt.ID[1], c_pieceAtt);
        foreach (DictionaryEntry myDictionaryEntry in PieceTable)
        {
            PieceAtt _pieceAtt = (PieceAtt)myDictionaryEntry.Value;
            // ID arrays are compared by reference, which excludes the landed piece that
            // CannonRotZero has just added to PieceTable.
            if (_pieceAtt.Mark == c_pieceAtt.Mark && _pieceAtt.ID != c_pieceAtt.ID)
            {
                sameMarkPieces.Add(_pieceAtt.ID[0] + "-" + _pieceAtt.ID[1], _pieceAtt);
            }
        }
        CheckDis(c_pieceAtt, sameMarkPieces);
    }

    /// <summary>
    /// Flood fill over same-mark blocks. The checkDisEntered and checkDisExited counters are equal
    /// only when the outermost call returns, so the clear starts once the whole group is collected.
    /// </summary>
    private void CheckDis(PieceAtt c_pieceAtt, Hashtable c_sameMarkPieces)
    {
        checkDisEntered++;
        foreach (DictionaryEntry myDictionaryEntry in c_sameMarkPieces)
        {
            PieceAtt _pieceAtt = (PieceAtt)myDictionaryEntry.Value;
            // A neighbour not yet in matchGroup is added before recursing, so each piece is
            // visited once. For example, mark A at [5,2], [5,3] and [4,3] chains from [5,2] into a
            // group of three.
            if (c_pieceAtt.ID[1] == _pieceAtt.ID[1] && Mathf.Abs(c_pieceAtt.ID[0] - _pieceAtt.ID[0]) == 1 && !JudgeExist(_pieceAtt))
            {
                matchGroup.Add(_pieceAtt.ID[0] + "-" + _pieceAtt.ID[1], _pieceAtt);
                CheckDis(_pieceAtt, c_sameMarkPieces);
            }
            if (c_pieceAtt.ID[0] == _pieceAtt.ID[0] && Mathf.Abs(c_pieceAtt.ID[1] - _pieceAtt.ID[1]) == 1 && !JudgeExist(_pieceAtt))
            {
                matchGroup.Add(_pieceAtt.ID[0] + "-" + _pieceAtt.ID[1], _pieceAtt);
                CheckDis(_pieceAtt, c_sameMarkPieces);
            }
        }
        checkDisExited++;
        if (checkDisEntered == checkDisExited)
        {
            StopCoroutine("DestroyPiece");
            // It is started by name so that the StopCoroutine just before can cancel a
            // DestroyPiece run still in progress.
            StartCoroutine("DestroyPiece");
        }
    }

    private bool JudgeExist(PieceAtt c_pieceAtt)
    {
        existed = false;

        foreach (DictionaryEntry myDictionaryEntry in matchGroup)
        {
            PieceAtt _pieceAtt = (PieceAtt)myDictionaryEntry.Value;
            // Reference comparison of the ID arrays, one linear scan over the group per call.
            if (c_pieceAtt.ID == _pieceAtt.ID)
            {
                existed = true;
            }
        }
        return existed;
    }

    private IEnumerator DestroyPiece()
    {
        // A group of three or more, the landed piece included, is cleared. Anything smaller breaks
        // the combo.
        if (matchGroup.Count >= 3)
        {
            /******BONUS!******/
            combo++;
            int clearedCount = 0;
            foreach (DictionaryEntry eachValue in matchGroup)
            {
                PieceAtt _Att = (PieceAtt)eachValue.Value;
                // The piece leaves PieceTable at once, but its GameObject is destroyed only after
                // a 0.05 s pause, so pieces vanish one after another.
                PieceTable.Remove(_Att.ID[0] + "-" + _Att.ID[1]);
                clearedCount++;
                ScoreAdd(clearedCount);
                SoundPlayer.Player.PlayOneShot(WipeOutBlock.Instance.GameRes.GetObject<AudioClip>("audio/kill"), false);
                yield return new WaitForSeconds(0.05f);
                //destroy one of block
                Destroy(_Att.PieceObj);

            }
        }
        else
        {
            combo = 1;
        }
        // Charge grows by combo. For example, two clears in a row add 2 and then 3, while a miss
        // sets combo to 1 and adds 1.
        currKillScore += combo;
        WipeOutBlock.Instance.CannonEnergy(currKillScore);
        firing = false;
    }

    private void DestroyPieceTen(int c_row, int c_col)
    {
        bombTen.Clear();
        foreach (DictionaryEntry myDictionaryEntry in PieceTable)
        {
            PieceAtt _pieceAtt = (PieceAtt)myDictionaryEntry.Value;
            // Collects the bomb's whole row and column, which includes the bomb itself and the
            // landed piece next to it.
            if (_pieceAtt.ID[0] == c_row || _pieceAtt.ID[1] == c_col)
            {
                bombTen.Add(_pieceAtt.ID[0] + "-" + _pieceAtt.ID[1], _pieceAtt);
            }
        }
        SoundPlayer.Player.PlayOneShot(WipeOutBlock.Instance.GameRes.GetObject<AudioClip>("audio/killbomb"), false);
        foreach (DictionaryEntry myDictionaryEntry in bombTen)
        {
            PieceAtt _pieceAtt = (PieceAtt)myDictionaryEntry.Value;
            WipeOutBlock.Instance.Explosion(_pieceAtt.PieceObj.transform.GetChild(0).gameObject, true);
        }
        StartCoroutine(ExplosionAni(bombTen));
    }

    private IEnumerator ExplosionAni(Hashtable c_hashTable)
    {
        // Lets the explosion frames play for 0.4 s before the pieces are removed.
        yield return new WaitForSeconds(0.4f);
        // Starts at 0 and is raised before each score, so the scores for pieces 1, 2, 3, 4 are 1,
        // 1, 1, 2.
        int clearedCount = 0;
        foreach (DictionaryEntry eachValue in c_hashTable)
        {
            clearedCount++;
            ScoreAdd(clearedCount);
            PieceAtt _Att = (PieceAtt)eachValue.Value;
            PieceTable.Remove(_Att.ID[0] + "-" + _Att.ID[1]);
            // All pieces are removed at once here, unlike DestroyPiece, and combo and charge are
            // left unchanged.
            WipeOutBlock.Instance.Explosion(_Att.PieceObj.transform.GetChild(0).gameObject, false);
            Destroy(_Att.PieceObj);

        }
        firing = false;
    }

    private void DestroyPieceAll()
    {
        bombAll.Clear();
        foreach (DictionaryEntry myDictionaryEntry in PieceTable)
        {
            PieceAtt _pieceAtt = (PieceAtt)myDictionaryEntry.Value;
            bombAll.Add(_pieceAtt.ID[0] + "-" + _pieceAtt.ID[1], _pieceAtt);
        }
        SoundPlayer.Player.PlayOneShot(WipeOutBlock.Instance.GameRes.GetObject<AudioClip>("audio/killSuper"), false);
        foreach (DictionaryEntry myDictionaryEntry in bombAll)
        {
            PieceAtt _pieceAtt = (PieceAtt)myDictionaryEntry.Value;
            WipeOutBlock.Instance.Explosion(_pieceAtt.PieceObj.transform.GetChild(0).gameObject, true);
        }
        StartCoroutine(ExplosionAni(bombAll));
        // Charge drops to 0, which also stops the cannon blink in CannonEnergy.
        currKillScore = 0;
        WipeOutBlock.Instance.CannonEnergy(currKillScore);
    }

    private void ScoreAdd(int c_clearedCount)
    {
        // The fourth and fifth pieces give 2 and 3, so a group of five passes 1, 1, 1, 2, 3 to
        // NumToTex.
        if (c_clearedCount >= 3)
        {
            Number.Instance.NumToTex(c_clearedCount - 2);
        }
        else
        {
            Number.Instance.NumToTex(1);
        }
    }
    /// <summary>
    /// reset all parameter
    /// </summary>
    public void IReset()
    {
        currKillScore = 30;
        combo = 1;
        allMin = 1000;
        loadingComplete = false;
        firing = false;
        isInit = true;
        // Every piece is destroyed. isInit set to true makes the next ComeInPiece open with two
        // rows again.
        foreach (DictionaryEntry myDictionaryEntry in PieceTable)
        {
            PieceAtt _pieceAtt = (PieceAtt)myDictionaryEntry.Value;
            Destroy(_pieceAtt.PieceObj);
        }
        PieceTable.Clear();
    }

    /// <summary>
    /// One board piece. Position is its target slot, written before each tween, and may differ from
    /// the transform while the piece moves.
    /// </summary>
    public class PieceAtt
    {
        //Object entity
        public GameObject PieceObj;
        //[line, column]identification
        public int[] ID;
        //picture identification flag
        public int Mark;
        //Object location
        public Vector3 Position;

        //texture
        public Texture pieceTexture;
        // Object explosion animation
        public Texture[] Explosions;
        //Block attributes 
        public PieceType pieceType;
    }
}
