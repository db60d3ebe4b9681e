/*
 * Serves as the player character's body collider. Unity's collision callbacks only raise the
 * enterCalled, stayCalled and exitCalled markers and record the touched object, and
 * CombineCollisionInformation folds them into per-step flags and remembered blocks during
 * FixedUpdate. On a new contact, OnCollisionEnter2D picks one response: an enemy reaction, an item
 * pickup, a ground-edge snag correction, a block punch or a free-fall correction. Each decision
 * compares the parent Matan script's intended vX and vY with the Rigidbody2D's real velocity,
 * reads the sibling MatanAshi for grounded and underground-pipe state, and asks
 * GameManager.SearchObject whether grid cells are occupied. ResetFlagsPerFixedUpdate must be
 * called from outside each step to clear the punch, snag and enemy latches, and PowerUp, ShitDown
 * and Damaged rescale the collider and set the stored height.
 */
using UnityEngine;

public class MatanKarada : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// フレーム数（処理短縮化に利用）
    /// </summary>
    int frameCount;

    /// <summary>
    /// マリオのとき（所有者の基準点「たんす」基準）
    /// </summary>
    Vector2 MARIO_LOCALPOSITION;
    /// <summary>
    /// 壁衝突確認オフセット
    /// </summary>
    public float CHECK_WALL_OFFSET = 0.025f;
    /// <summary>
    /// マタンのとき（所有者の基準点「たんす」基準）
    /// </summary>
    Vector2 MATAN_LOCALPOSITION;
    /// <summary>
    /// SPAMのとき（所有者の基準点「たんす」基準）
    /// </summary>
    Vector2 SPAM_LOCALPOSITION;
    /// <summary>
    /// ナナメ移動の幅
    /// </summary>
    float NANAME_WIDTH = 0.35f;
    /// <summary>
    /// マリオの高さ（マリオスケール・Yを指定）
    /// </summary>
    float MARIO_SCALE_Y = 0.9375f;
    /// <summary>
    /// マタンの高さ（マタンスケール・Yを指定）
    /// （マタン高さ36px,32px,18px
    /// 36px-32pxはマリオの高さ15px/0.9375=16ps単位
    /// 32px-18pxはサイズ14px/0.9375=15pxとする。）
    /// </summary>
    float MATAN_SCALE_Y = 1.422157f;    //マタンの高さ（マタンスケール・Y）
    /// <summary>
    /// SPAMの高さ（SPAMスケール・Yを指定）
    /// </summary>
    float SPAM_SCALE_Y = 1.6f;
    /// <summary>
    /// SPAMシットダウン高さ（SPAMスケール・Yを指定）
    /// </summary>
    float SPAM_SHITDOWN_SCALE_Y = 1.4f;
    /// <summary>
    /// 敵のレイヤー
    /// </summary>
    int LAYER_ENEMY = 14;


    /// <summary>
    /// （本体）
    /// </summary>
    GameObject matan;
    /// <summary>
    /// ゲームマネージャ
    /// </summary>
    GameManager gameManager;
    /// <summary>
    /// <see cref="Matan"/>の<see cref="Rigidbody2D"/>、処理短縮化のた
    /// </summary>
    Rigidbody2D matan_rb;
    /// <summary>
    /// <see cref="matan"/>の<see cref="Transform"/>、処理短縮化のた
    /// </summary>
    Transform matan_tr;
    /// <summary>
    /// <see cref="matan_tr"/>の<see cref="Matan.cs"/>、処理短縮化のた
    /// </summary>
    Matan matan_sc;
    /// <summary>
    /// <see cref="matan"/>の<see cref="MatanAshi.cs"/>、処理短縮化のた
    /// </summary>
    GameObject ashi;
    /// <summary>
    /// <see cref="ashi"/>の<see cref="MatanAshi.cs"/>、処理短縮化のため
    /// </summary>
    MatanAshi ashi_sc;
    /// <summary>
    /// まタンの<see cref="Matan_For_TreadingOn"/>、処理短縮化のた
    /// </summary>
    Matan_For_TreadingOn enemy_sc;
    /// <summary>
    /// 位置情報、処理短縮化のため
    /// </summary>
    Transform tr;

    /// <summary>
    /// 滞在中のブロック判断用、処理短縮化のため
    /// </summary>
    GameObject stayingBlock;

    /// <summary>
    /// 着地したブロック
    /// </summary>
    public GameObject enteringBlock { get; private set; }



    /// <summary>
    /// 滞在中のイベント発生を短縮化
    /// </summary>
    private GameObject beforeEnteringBlock;
    /// <summary>
    /// 滞在中のイベント発生を短縮化
    /// </summary>
    private GameObject beforeStayingBlock;
    /// <summary>
    /// <see cref="matan"/>のSpriteレンダー基準のサイズ、処理短縮化のため
    /// </summary>
    Vector2 matan_size;



    /// <summary>
    /// 離脱したか判定するイベントメソッドで用いるフラグ
    /// </summary>
    private bool isExit;
    /// <summary>
    /// 前フレーム処理時点のフラグ =isEnter
    /// </summary>
    private bool beforeIsEnter;
    /// <summary>
    /// 前フレーム処理時点のフラグ =isStay
    /// </summary>
    private bool beforeIsStay;
    /// <summary>
    /// 前フレーム処理時点のフラグ =isExit
    /// </summary>
    private bool beforeIsExit;
    /// <summary>
    /// 着地したか判定するイベントメソッドで用いるフラグ
    /// </summary>
    private bool enterCalled;
    /// <summary>
    /// 接触しているか判定するイベントメソッドで用いるフラグ
    /// </summary>
    private bool stayCalled;
    /// <summary>
    /// 離脱したか判定するイベントメソッドで用いるフラグ
    /// </summary>
    private bool exitCalled;





    /// <summary>
    /// 着地した判定
    /// </summary>
    public bool isEnter { get; private set; }

    /// <summary>
    /// 接触あり判定
    /// </summary>
    public bool isStay { get; private set; }

    /// <summary>
    /// パンチ状態中判定
    /// </summary>
    public bool isPunching { get; private set; }

    /// <summary>
    /// 地こすり判定（速度調整のため永続判定）
    /// </summary>
    public bool isTripingOverGround { get; private set; }

    /// <summary>
    /// 敵に触れている判定
    /// </summary>
    bool isTouchingEnemy;

    /// <summary>
    /// パンチしたブロック
    /// </summary>
    public GameObject punchingBlock { get; private set; }

    /// <summary>
    /// 高さ
    /// </summary>
    private float height;

    // Start is called before the first frame update
    void Start()
    {
        // Offsets relative to the parent origin, one per form; MATAN and SPAM share the lower
        // offset that goes with their taller Y scale set in PowerUp.
        MARIO_LOCALPOSITION = new Vector2(-0.5f, -0.5f);//たんす調整
        MATAN_LOCALPOSITION = new Vector2(-0.5f, -1.0f);//たんす調整
        SPAM_LOCALPOSITION = new Vector2(-0.5f, -1.0f);//たんす調整

        // Looks the GameManager up by object name once; the scene must contain an object named
        // exactly GameManager or this line throws.
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();


        // The collider must be a direct child of the character root, because the parent is taken
        // as the owner of Rigidbody2D, Matan and SpriteRenderer.
        matan = this.GetComponent<Transform>().parent.gameObject;
        matan_rb = matan.GetComponent<Rigidbody2D>();
        matan_sc = matan.GetComponent<Matan>();

        // The foot collider is found as a sibling named MatanAshi under the same parent.
        ashi = matan.GetComponent<Transform>().Find("MatanAshi").gameObject;
        ashi_sc = ashi.GetComponent<MatanAshi>();

        matan_tr = matan.GetComponent<Transform>();
        // The sprite size is read once here, so the snag check in OnCollisionEnter2D uses the
        // width as it was at Start even after a form change.
        matan_size = matan.GetComponent<SpriteRenderer>().bounds.size;


        // Found by name anywhere in the scene, not under this parent, so the first object with
        // that name is used.
        GameObject enemy = GameObject.Find("Matan_For_TreadingOn");
        enemy_sc = enemy.GetComponent<Matan_For_TreadingOn>();
        tr = this.GetComponent<Transform>();
        // Starts in the MARIO size; PowerUp, ShitDown and Damaged keep height equal to the Y scale
        // they apply.
        height = MARIO_SCALE_Y;
    }

    void FixedUpdate()
    {
        frameCount++;

        Debug.Log("matankarada#FixedUpdate:points");
        // Unity runs FixedUpdate before the physics step's collision callbacks, so this merges the
        // markers raised during the previous step.
        CombineCollisionInformation();
    }





    /// <summary>
    /// <see cref="CombineCollisionInformation"/>をいじってヘンなとき：改善案、頭を引っ掛かるあるいは貫通する条件になる
    /// </summary>
    public void CombineCollisionInformation()
    {



        //コリジョンを引き起こさなかった
        if (!enterCalled && !stayCalled && !exitCalled)
        {
            // With no callback at all, the enter pulse ends, while stay and both remembered blocks
            // carry over. A resting contact that reports no Stay this step therefore still counts
            // as staying.
            isEnter = false;
            isStay = beforeIsStay;
            isExit = false;
            enteringBlock = beforeEnteringBlock;
            stayingBlock = beforeStayingBlock;

        }

        //コリジョンを引き起こした
        else
        {
            // When at least one callback fired, each kind that did not fire is cleared. Trace:
            // step 1 Enter on ground keeps isEnter; step 2 only Stay clears isEnter and
            // enteringBlock; step 3 no callback keeps isStay and stayingBlock.
            if (!enterCalled)
            {
                isEnter = false;
                enteringBlock = null;
            }
            if (!stayCalled)
            {
                isStay = false;
                stayingBlock = null;
            }
            if (!exitCalled)
            {
                isExit = false;
            }
        }


        // Snapshot used by the no-callback branch above on the next step.
        beforeIsEnter = isEnter;
        beforeIsStay = isStay;
        beforeIsExit = isExit;
        beforeEnteringBlock = enteringBlock;
        beforeStayingBlock = stayingBlock;
        // Cleared after the merge so the next physics step's callbacks start from false.
        enterCalled = stayCalled = exitCalled = false;//貫通実験後、reset（事後に）

    }





    void OnCollisionEnter2D(Collision2D c)
    {
        // Flags are set at once so code running later in this step sees the contact before the
        // next merge.
        isEnter = true;
        enterCalled = true;
        enteringBlock = c.gameObject;
        // GetComponent returns null when the touched object has no SpriteRenderer, and reading
        // bounds from null throws, so every collidable object needs a SpriteRenderer.
        Vector2 enteringBlockPosition = enteringBlock.GetComponent<Transform>().position;//参照短縮化
        Vector2 enteringBlockSize = enteringBlock.GetComponent<SpriteRenderer>().bounds.size;

        Debug.Log("Karada#Enter:" + c.gameObject.name + ":(" + enteringBlockPosition.x + ", " + enteringBlockPosition.y + ")");

        Debug.Log("karada#enter:(vX, vY)=(" + matan_sc.vX + ", " + matan_sc.vY + "), (velocity.x, velocity.y)=(" + matan_rb.velocity.x + ", " + matan_rb.velocity.y + "), rb.position=" + matan_rb.position + ", isFlyng=" + ashi_sc.IsFlyng());


        //踏みつけ、mode＝MARIO or 降下中、
        if (enteringBlock.tag.Equals("Enemy") && !enemy_sc.isTreadingOnEnemy)
        {
            // Only reached when the tread-on trigger has not flagged a stomp; returning skips all
            // movement corrections for this contact.
            TouchEnemy(enteringBlock);

            //タッチ敵あり、
            return;
        }

        if (enteringBlock.tag == "Item")
        {
            // Items are handled and return without any position or velocity correction.
            TouchItem(enteringBlock);
            return;
        }




        //underGround:14-3-1、地下土管退出時、速度補正すると当てが誤ブレする
        if (ashi_sc.IsChikaDokan() && matan_rb.velocity.x != matan_sc.vX)
        {
            //補正なく続行
        }
        else if (enteringBlock.name.Equals("Pole(Clone)"))
        {
            // Touching a pole ends the stage via Matan.Clear; the earlier underground-pipe branch
            // takes priority and does nothing when vX mismatches there.
            matan_sc.Clear();
        }
        else if (matan_sc.vX != matan_rb.velocity.x && matan_sc.vY != matan_rb.velocity.y && !ashi_sc.IsFlyng())
        {

            // Reached when both velocity components differ from the intended ones while the feet
            // report grounded, which is treated as the body catching on a ground edge.
            Debug.Log("matankarada#enter:地面引っ掛かり:IsChikaDokan=" + ashi_sc.IsChikaDokan());

            //地面引っ掛かり
            float matanKaradaLeftBottomPosX = Mathf.Floor(matan_rb.position.x - matan_size.x / 2);
            // diff is the fractional part of the body's left edge. Example: x = 3.8 and width 1
            // give a left edge of 3.3, floor 3, diff 0.3, so the checks below use the next column,
            // 4.
            float diff = matan_rb.position.x - matan_size.x / 2 - matanKaradaLeftBottomPosX;

            //片方しか下壁確認できないので４分割で判別して、落ちた方）
            if (matan_sc.mode.Equals("MATAN") || matan_sc.mode.Equals("SPAM"))
            {

                // For tall forms, && binds tighter than ||, so this reads as two alternatives. If
                // the left edge is past halfway, its own column is checked, otherwise the next
                // one; both the knee cell and the head cell must be empty. Example: y = 5.2 gives
                // floor(4.2) = 4, so the cells at 4.5 and 5.5 are checked.
                if (0.5f < diff &&
                    gameManager.SearchObject(matanKaradaLeftBottomPosX, Mathf.Floor(matan_rb.position.y - 1) + 0.5f) == null &&
                    gameManager.SearchObject(matanKaradaLeftBottomPosX, Mathf.Floor(matan_rb.position.y - 1) + 1.5f) == null ||

                    /*とN2短縮しそうとしたが、
                      ジャンプ中の足元上側・隣壁アリをさらに続ける地面引っ掛かり追加として意味をなした
                     */
                    diff <= 0.5f &&
                    gameManager.SearchObject(matanKaradaLeftBottomPosX + 1, Mathf.Floor(matan_rb.position.y - 1) + 0.5f) == null &&//隣ひざ上：左に壁で引っ掛からないようにする
                    gameManager.SearchObject(matanKaradaLeftBottomPosX + 1, Mathf.Floor(matan_rb.position.y - 1) + 1.5f) == null)//隣頭上
                    {
                    // Diagnostic only; it probes cells at the entered block's x, not the columns
                    // tested above.
                    Debug.Log("isFlyng=" + ashi_sc.IsFlyng() + ", ひざ下壁=" + gameManager.SearchObject(enteringBlockPosition.x, Mathf.Floor(matan_rb.position.y - 1) + 0.5f) + ", 頭壁=" + gameManager.SearchObject(enteringBlockPosition.x, Mathf.Floor(matan_rb.position.y) + 1.5f));
                    // Both cells empty means the step is open above, so the snag correction is
                    // applied.
                    TripingOverGround();
                }
            }
            else if (matan_sc.mode.Equals("MARIO"))
            {
                // MARIO checks a single cell at floor(y - height/2) + 0.5. Example: y = 5.2 and
                // height 0.9375 give floor(4.73) = 4, so the cell at 4.5 is checked.
                if (0.5f < diff &&
                        gameManager.SearchObject(matanKaradaLeftBottomPosX, Mathf.Floor(matan_rb.position.y - height / 2) + 0.5f) == null
                        ||
                    /*とN2短縮しそうとしたが、ジャンプ中の足ちょい下を隣壁アリをさらに続ける地面引っ掛かり追加として意味をなした
                     */
                    diff <= 0.5f &&
                    gameManager.SearchObject(matanKaradaLeftBottomPosX + 1, Mathf.Floor(matan_rb.position.y - height / 2) + 0.5f) == null//隣ひざ上：左に壁で引っ掛からないようにする
                    )
                {

                    // Same correction as for the tall forms once the single cell is empty.
                    TripingOverGround();
                }

            }
        }
        else
        {

            //パンチ：メソッド：ジャンプマリオ頭状態、matan_rb.velocity.y ≠ matan_sc.vY、「.y=0：マリオ通過にみえるため」
            if (0 < matan_sc.vY && matan_sc.vY != matan_rb.velocity.y)//vY=-0.5fくらいのとき,ただ直線状態の横から上へためにいる
            {
                // Intended upward motion that physics has altered is read as a head hit on the
                // block.
                PunchBlock(c);
            }
            //落下空中継続あるとき
            else if (matan_sc.vY < 0 && ashi_sc.IsFlyng() && matan_sc.vX != matan_rb.velocity.x)
            {
                // While falling and airborne with horizontal motion blocked, horizontal speed is
                // dropped so the body slides down instead of sticking.
                CorrectFreeFall();
            }
        }

    }


    /// <summary>
    ///「Rigidbody2D」「Collider」ともにKinematicの二点衝突あり継続のとき発生
    /// </summary>
    /// <param name="c">触れたコライダー</param>
    void OnCollisionStay2D(Collision2D c)
    {

        Debug.Log("Karada:Stay");
        // With several contacts, stayingBlock holds whichever object reported last.
        isStay = true;
        stayCalled = true;
        stayingBlock = c.gameObject;



        //空中ナナメ移動で壁判定になったあとハマってしまうのを防ぐ：下スライドなど問題ないように抑止
        bool isInvisibleKakushiHatenaBlock = c.gameObject.name != "LeftWall";
        // Rising as intended but with a nonzero, altered physical vY means a side wall is pressing
        // during a diagonal jump, so horizontal motion is cancelled.
        if (0 < matan_sc.vY && matan_sc.vY != matan_rb.velocity.y && matan_rb.velocity.y != 0)
        {
            WallNaname(c);
        }
    }





    void OnCollisionExit2D(Collision2D c)
    {
        // No block is recorded on exit; the merge only uses the flag.
        isExit = true;
        exitCalled = true;
        Debug.Log("Karada;Exit");

        /* OnCollisionExitとStayは順序が逆転しているor貫通
         */
        Debug.Log("Karada:Exit#" + c.gameObject.name);


        bool isInvisibleKakushiHatenaBlock = c.gameObject.name != "LeftWall";
    }


    /// <summary>
    /// 踏んでいるブロックを返す
    /// 
    /// #ブロックはRigidbody2D(Static)=動かない前提
    /// </summary>
    /// <returns>接触中のブロックを返します！</returns>
    public GameObject GetTouchingBlock()
    {
        // A staying block takes precedence; if it exists but lacks one of the four block tags,
        // null is returned without looking at enteringBlock.
        GameObject punchedBlock;
        if (stayingBlock != null)
        {
            punchedBlock = stayingBlock.tag switch
            {
                "Map" or "HatenaBlock" or "RengaBlock" or "KataiBlock" => stayingBlock,
                _ => null,
            };
        }
        else if (enteringBlock != null)
        {
            punchedBlock = enteringBlock.tag switch
            {
                "Map" or "HatenaBlock" or "RengaBlock" or "KataiBlock" => enteringBlock,
                _ => null,
            };
        }
        else
        {
            Debug.Log("Karadaは接触判定を持っていません");
            // Neither contact is remembered, for example in the air after the carried-over blocks
            // were cleared.
            punchedBlock = null;
        }

        return punchedBlock;

    }







    /// <summary>
    /// 横から、壁ズリしない関数
    /// 
    /// 母体位置は行数で正しいにも関わらず、マリオが自動サイズ小さくなりしてしまい
    /// jump頂点から空中に行った#目に当たるため、それでは困る。その為、代替役として機能
    /// </summary>
    /// <param name="c"></param>
    public void WallNaname(Collision2D c)
    {
        // Keeps x at matan_sc.pX and advances y by one step of vY, for example vY 5 and dt 0.02
        // give +0.1; horizontal velocity becomes 0.
        matan_tr.position = new Vector3(matan_sc.pX, matan_sc.pY + matan_sc.vY * Time.deltaTime, 0);
        matan_rb.velocity = new Vector3(0, matan_sc.vY, 0);
    }


    /// <summary>
    /// パンチ関数
    /// </summary>
    /// <param name="c">パンチの対象</param>
    public void PunchBlock(Collision2D c)
    {
        GameObject punchedBlock = c.gameObject;
        // Forwards the collided object to the GameObject overload.
        PunchBlock(punchedBlock);
    }


    /// <summary>
    /// パンチ関数
    /// </summary>
    /// <param name="block">パンチ対象ブロック</param>
    public void PunchBlock(GameObject block)
    {
        //short21:ブロック裏着地判定すると同Enterでパンチされるおかしい
        Vector2 punchedBlockPosition = block.GetComponent<Transform>().position;//参照短縮化
        // Like the entered block, a punched block needs a SpriteRenderer.
        Vector2 punchedBlockSize = block.GetComponent<SpriteRenderer>().bounds.size;
        Debug.Log("karada#PunchBlock");

        // ブロック上接触判定で点灯したとき：踏んだ瞬間だけ動作、ノーマル上接触で点灯したとき：空中状態を含め、底面で点灯と、空中状態で点灯したとき

        if (matan_rb.velocity.y == 0 && gameManager.SearchObject(punchedBlockPosition.x - (punchedBlockSize.x / 2), punchedBlockPosition.y - punchedBlockSize.y / 2 - 1) == null && !isPunching)
        {//ごつん（未調整速度でノーマル上着地がとき・着地「#」の上）ヒール0、
            // Standing case: zero vertical velocity, an empty cell under the block's left-bottom
            // corner and no punch yet this step. Example: block at (10.5, 6.5) size 1 gives
            // SearchObject(10, 5).
            Debug.Log("karada#PunchBlock:パンチ");

            isPunching = true;
            punchingBlock = block;
            matan_sc.PunchBlock("PUNCH", block);
        }
        else if (matan_rb.velocity.y != 0 && gameManager.SearchObject(punchedBlockPosition.x - (punchedBlockSize.x / 2), punchedBlockPosition.y - punchedBlockSize.y / 2 - 1) == null && !isPunching
                  && (matan_rb.position.x < punchedBlockPosition.x && gameManager.SearchObject(punchedBlockPosition.x - punchedBlockSize.x / 2 - 1, punchedBlockPosition.y - 0.5f) == null
                  || punchedBlockPosition.x < matan_rb.position.x && gameManager.SearchObject(punchedBlockPosition.x + 0.5f, punchedBlockPosition.y - 0.5f) == null)
                )
        {//底面左・直上なしのブロック底面（あたり判定あり着地ありの壁接触あり上昇中）と底面右、ヒール1、
            // Moving case with the approach-side cell empty: left of the block checks (left - 1, y
            // - 0.5), for example (9, 6); right checks (x + 0.5, y - 0.5), for example (11, 6).
            // NOT_PUNCH is sent and punchingBlock stays null.
            Debug.Log("karada#PunchBlock:斜め抜け");

            isPunching = true;//パンチ判定
            matan_sc.PunchBlock("NOT_PUNCH", block);
        }
        //接触判定あり　ブロック着陸みたいなif文のため要素設定修正⇒ただし、、IH2対策基盤として切り分け
        else if (matan_rb.velocity.y != 0 && gameManager.SearchObject(punchedBlockPosition.x - (punchedBlockSize.x / 2), punchedBlockPosition.y - punchedBlockSize.y / 2 - 1) == null && !isPunching
                  && (matan_rb.position.x < punchedBlockPosition.x && gameManager.SearchObject(punchedBlockPosition.x - punchedBlockSize.x / 2 - 1, punchedBlockPosition.y - 0.5f) != null
                  || punchedBlockPosition.x < matan_rb.position.x && gameManager.SearchObject(punchedBlockPosition.x + 0.5f, punchedBlockPosition.y - 0.5f) != null)
                )
        {//ブロック直下の継続、クッパ（接触判定あり、着地、底面左にブロックあるパンチし損じ、壁接触あり上昇中）、底面右が補正、ヒール1、
            // Same test but the approach-side cell is occupied, which is a corrected punch that
            // records the block. When body x equals block x exactly, neither side clause holds and
            // no branch fires.
            Debug.Log("karada#punchBlock:斜め抜け→パンチ");


            isPunching = true;
            punchingBlock = block;
            
            matan_sc.PunchBlock("CORRECT_PUNCH", block);
        }
    }
    public void ResetFlagsPerFixedUpdate()
    {
        // If this isn't called every step, isPunching stays true and blocks all later punches.
        isPunching = false;
        isTripingOverGround = false;
        isTouchingEnemy = false;
        punchingBlock = null;

    }

    /// <summary>
    /// 地面の端ぶつかり処理
    /// </summary>
    public bool TripingOverGround()
    {
        Debug.Log("karada#TripingOverGround");

        // The flag lets others see a snag correction this step; the method always returns true.
        isTripingOverGround = true;//補正判定
        matan_sc.TripingOverGround();

        return true;
    }



    public void CorrectFreeFall()

    {
        Debug.Log("karada#correctFreeFall");
        // Zero horizontal velocity and one step of fall: vY -4 with dt 0.02 moves pY down 0.08.
        Vector2 fallV = new Vector2(0, matan_sc.vY);
        Vector2 fallP = new Vector2(matan_sc.pX, matan_sc.pY + matan_sc.vY * Time.deltaTime);
        matan_tr.position = fallP;
        matan_rb.velocity = fallV;
    }

    /// <summary>
    /// 敵接触処理
    /// </summary>
    /// <param name="enemy"></param>
    public void TouchEnemy(GameObject enemy)
    {
        // Set for every enemy contact, including names handled by no case below.
        isTouchingEnemy = true;

        // In drop state the hit is ignored and movement continues.
        if (matan_sc.isDrop)//アイドロップ状態だったらヒールしない
        {
            IgnoreTouchEnemy();
        }
        else
        {
            switch (enemy.name)
            {
                case "Kuribo(Clone)":
                    matan_sc.Damaged();
                    break;
                case "Nokonoko(Clone)":
                    // Nokonoko in DEFAULT mode hurts. In KORA mode it is kicked only if already
                    // trodden on, otherwise it hurts; any other mode does nothing.
                    var nokonoko = enemy.GetComponent<Nokonoko>();
                    if (nokonoko.mode.Equals("DEFAULT"))
                    {
                        matan_sc.Damaged();
                    }
                    else if (nokonoko.mode.Equals("KORA"))
                    {
                        if (nokonoko.isTreadedOn)
                        {
                            matan_sc.KickKora();
                            // Restores the intended motion so the shell contact doesn't also stop
                            // the body.
                            IgnoreCollisionEnter();
                        }
                        else
                        {
                            matan_sc.Damaged();
                        }
                    }
                    break;
            }
        }
    }
    public float GetHeight()
    {
        // Equals the collider's current Y scale; the MARIO snag check uses it.
        return height;
    }

    /// <summary>
    /// アイテム接触処理
    /// </summary>
    /// <param name="item"></param>
    public void TouchItem(GameObject item)
    {
        // Items are dispatched by clone name; unlisted names are ignored. Nice is registered with
        // GameManager before GetNice.
        switch (item.name)
        {
            case "Fuwacchikun(Clone)":
                matan_sc.PowerUp("MATAN");
                break;
            case "Spam(Clone)":
                matan_sc.PowerUp("SPAM");
                break;
            case "Nice(Clone)":
                gameManager.RegistMovingObject(item);
                matan_sc.GetNice();
                break;
            case "Drop(Clone)":
                matan_sc.GetDrop();
                break;
            case "Amazon_Box(Clone)":
                matan_sc.GetAmazon();
                break;
        }
    }



   

    /// <summary>
    /// PowerUp update height, local position, and scale.
    /// </summary>
    /// <param name="nextMode">Matan's new mode</param>
    public void PowerUp(string nextMode)
    {
        // An unknown mode string changes nothing.
        switch (nextMode)
        {
            case "MATAN":
                tr.localPosition = MATAN_LOCALPOSITION;
                tr.localScale = new Vector2(1, MATAN_SCALE_Y);
                height = MATAN_SCALE_Y;
                break;
            case "SPAM":
                tr.localPosition = SPAM_LOCALPOSITION;
                tr.localScale = new Vector2(1, SPAM_SCALE_Y);
                height = SPAM_SCALE_Y;
                break;
        }
    }


    /// <summary>
    /// Always uses the SPAM scales whatever the current form, and leaves localPosition unchanged.
    /// </summary>
    public void ShitDown(bool isShitDown)
    {
        if (isShitDown)
        {
            tr.localScale = new Vector2(1, SPAM_SHITDOWN_SCALE_Y);
            height = SPAM_SHITDOWN_SCALE_Y;
        }
        else
        {
            tr.localScale = new Vector2(1, SPAM_SCALE_Y);
            height = SPAM_SCALE_Y;
        }
    }

    /// <summary>
    /// Damaged update height, local position, and scale.
    /// </summary>
    /// <param name="isDamaged">isDamaged has true value when Matan touches Teki.</param>
    public void Damaged(bool isDamaged)
    {
        // The argument is ignored; any call returns to MARIO offset, scale and height.
        tr.localPosition = MARIO_LOCALPOSITION;
        tr.localScale = new Vector2(1, MARIO_SCALE_Y);
        height = MARIO_SCALE_Y;
    }




    /// <summary>
    /// kora関連の二重反応を防ぐ
    /// </summary>
    public void IgnoreCollisionEnter()
    {
        // Intended velocity is restored and the position advanced one step from pX and pY.
        matan_rb.velocity = new Vector2(matan_sc.vX, matan_sc.vY);//ぶつかり対処
        matan_tr.position = new Vector2(matan_sc.pX + matan_sc.vX * Time.deltaTime, matan_sc.pY + matan_sc.vY * Time.deltaTime);//移動前提のぶつかり対処
    }


    /// <summary>
    /// 隠しハテナブロックのパンチ処理
    /// </summary>
    /// <param name="kHB"></param>
    public void PunchInvisibleKakushiHatenaBlock(GameObject kHB)
    {
        // Zeroing vertical velocity first makes the standing branch of PunchBlock, which needs
        // velocity.y == 0, the one able to match.
        matan_rb.velocity = new Vector3(matan_rb.velocity.x, 0, 0);
        PunchBlock(kHB);
    }






    /// <summary>
    /// 敵接触を無視して移動を続ける
    /// </summary>
    public void IgnoreTouchEnemy()
    {
        // Advances from the Rigidbody2D's current position rather than from pX and pY, then
        // restores the intended velocity.
        matan_tr.position = matan_rb.position + new Vector2(matan_sc.vX * Time.deltaTime, matan_sc.vY * Time.deltaTime);//移動前提の、つまった側のぶつかり対処
        matan_rb.velocity = new Vector2(matan_sc.vX, matan_sc.vY);//元に戻す（止めない）
    }


   
}
