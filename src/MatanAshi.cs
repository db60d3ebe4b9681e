using UnityEngine;

/// <summary>
/// Foot sensor of the player body; the parent object must carry Matan and Rigidbody2D, with
/// siblings named "MatanKarada" and "Matan_For_TreadingOn", or Start throws.
/// </summary>
public class MatanAshi : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// マリオのとき()
    /// </summary>
    Vector2 MARIO_LOCALPOSITION;
    /// <summary>
    /// まタンのとき()
    /// </summary>
    Vector2 MATAN_LOCALPOSITION;
    /// <summary>
    /// SPAMのとき()
    /// </summary>
    Vector2 SPAM_LOCALPOSITION;

    /// <summary>
    /// （本体）
    /// </summary>
    GameObject matan;
    /// <summary>
    /// 接触判定：胴体
    /// </summary>
    GameObject karada;
    /// <summary>
    /// 接触判定を持つ、胴体のスクリプト
    /// </summary>
    MatanKarada karada_sc;
    /// <summary>
    /// <see cref="matan"/>の<see cref="Transform"/>、処理短縮化のた
    /// </summary>
    Transform matan_tr;
    /// <summary>
    /// <see cref="matan"/>の<see cref="Matan.cs"/>、処理短縮化のた
    /// </summary>
    Matan matan_sc;
    /// <summary>
    /// <see cref="matan"/>の<see cref="Rigidbody2D"/>、処理短縮化のた
    /// </summary>
    Rigidbody2D matan_rb;
    /// <summary>
    /// 位置情報、処理短縮化のため
    /// </summary>
    Transform tr;
    /// <summary>
    /// <see cref="matan_tr"/>の<see cref="Matan_For_TreadingOn"/>、処理短縮化のため
    /// </summary>
    Matan_For_TreadingOn enemy_sc;

    /// <summary>
    /// 滞在判定
    /// </summary>
    private bool isStay;
    /// <summary>
    /// 着地判定
    /// </summary>
    public bool isEnter { get; private set; }
    /// <summary>
    /// 退出判定、1回のみTrue、それ以外はFalse
    /// </summary>
    private bool isExit;
    /// <summary>
    /// Enter、1回のみTrue、それ以外はFalse
    /// </summary>
    private bool enterCalled;
    /// <summary>
    /// 滞在するとTrueを永続させる
    /// </summary>
    private bool stayCalled;
    /// <summary>
    /// 退出したらTrue、それ以外はFalse
    /// </summary>
    private bool exitCalled;

    /// <summary>
    /// 滞在中のイベント発生を短縮化
    /// </summary>
    private bool beforeIsEnter;
    /// <summary>
    /// 滞在中のイベント発生を短縮化
    /// </summary>
    private bool beforeIsStay;
    /// <summary>
    /// 滞在中のイベント発生を短縮化
    /// </summary>
    private bool beforeIsExit;


    /// <summary>
    /// 着地したブロック
    /// </summary>
    private GameObject beforeEnteringGameObject;

    /// <summary>
    /// 着地したブロック
    /// </summary>
    public GameObject enteringGameObject { get; private set; }

    /// <summary>
    /// 退出したブロック
    /// </summary>
    public GameObject exitingGameObject { get; private set; }

    /// <summary>
    /// 空中判定
    /// </summary>
    public bool isFlyng { get; private set; }

    /// <summary>
    /// 地下土管判定
    /// </summary>
    public bool isChikaDokan;



    // Start is called before the first frame update
    void Start()
    {
        // Foot offsets below the parent pivot; the two larger forms share -0.975 because both are
        // one unit taller than the small form at -0.475.
        MARIO_LOCALPOSITION = new Vector2(0.0f, -0.475f);//足の位置調整(マリオ)
        MATAN_LOCALPOSITION = new Vector2(0.0f, -0.975f);//足の位置調整(マタン)
        SPAM_LOCALPOSITION = new Vector2(0.0f, -0.975f);//足の位置調整(スパム)

        // This object must be a direct child of the player body; a missing parent throws here.
        matan = this.GetComponent<Transform>().parent.gameObject;
        matan_rb = matan.GetComponent<Rigidbody2D>();

        karada = matan.GetComponent<Transform>().Find("MatanKarada").gameObject;
        karada_sc = karada.GetComponent<MatanKarada>();

        matan_sc = matan.GetComponent<Matan>();
        matan_tr = matan.GetComponent<Transform>();
        matan_rb = matan.GetComponent<Rigidbody2D>();

        GameObject enemy = matan_tr.Find("Matan_For_TreadingOn").gameObject;
        enemy_sc = enemy.GetComponent<Matan_For_TreadingOn>();
        tr = this.GetComponent<Transform>();
    }


    void FixedUpdate()
    {
        // Trigger callbacks run after FixedUpdate in the physics step, so this merges the flags
        // set in the previous step before they are cleared below.
        CombineTriggerInformation();
        Debug.Log("ashi...isEnter=" + isEnter + ", isStay=" + isStay + ", isExit=" + isExit + ", isFlyng=" + isFlyng);
    }

    /// <summary>
    /// <see cref="CombineTriggerInformation"/>をいじってヘンなとき：改善案・貫通や引っ掛かりが起こる原因になる
    /// 
    /// </summary>
    public void CombineTriggerInformation()
    {
        Debug.Log("ashi:CombineTriggerInformation");


        //コリジョンを引き起こさなかった
        if (!enterCalled && !stayCalled && !exitCalled)
        {
            Debug.Log("ashi:CombineTriggerInformation#コリジョンなし");
            isEnter = false;
            isStay = beforeIsStay;
            isExit = false;
            enteringGameObject = beforeEnteringGameObject;
            exitingGameObject = null;
        }

        //コリジョンを引き起こした
        else
        {
            Debug.Log("ashi:CombineTriggerInformation#コリジョンあり");
            // At least one callback fired: every flag whose callback did not fire is cleared, so
            // stale contact does not survive a step with other events.
            if (!enterCalled)
            {
                isEnter = false;
                enteringGameObject = null;
            }
            if (!stayCalled)
            {
                isStay = false;
            }
            if (!exitCalled)
            {
                isExit = false;
                exitingGameObject = null;
            }
            else if (isEnter && isExit)
            {
                isEnter = isExit = false;
            }
        }
        beforeIsEnter = isEnter;
        beforeIsStay = isStay;
        beforeIsExit = isExit;
        beforeEnteringGameObject = enteringGameObject;
        // Airborne state is computed only after the flags are merged, and before the call flags
        // are reset, so it sees this step's result.
        IsFlyng();//reset確認後に、算出する
        // Call flags must be cleared last; clearing them earlier would make the next merge treat
        // this step as having no collision.
        enterCalled = stayCalled = exitCalled = false;//貫通実験後、reset（事後に）

    }






    void OnTriggerEnter2D(Collider2D c)
    {
        Debug.Log("ashi:Enter");
        Debug.Log("ashi#Enter:" + c.gameObject.name);


        // Underground pipe contact only raises isChikaDokan; it is not counted as ground and skips
        // the tag switch below.
        if (c.gameObject.name.Equals("ChikaDokan(Clone)"))
        {
            isChikaDokan = true;
        }
        else if (c.gameObject.name.Equals("KakushiHatenaBlock(Clone)"))
        {
            // While the hidden block's collider is still a trigger, it must not count as ground,
            // or the feet would land on an unrevealed block.
            if (c.gameObject.GetComponent<PolygonCollider2D>().isTrigger)
            {
                return;
            }
            else
            {
                isEnter = true;
                enterCalled = true;
                enteringGameObject = c.gameObject;
                isFlyng = false;
            }
        }
        else if (!c.gameObject.tag.Equals("Item") && !c.gameObject.name.Equals("Bath(Clone)"))
        {
            isEnter = true;
            enterCalled = true;
            enteringGameObject = c.gameObject;
            isFlyng = false;
        }
        else
        {
            return;
        }



        // Only reached when a landing was recorded; a landing on the bottom border is reported to
        // Matan.
        switch (c.gameObject.tag)
        {
            case "BottomBorder":
                matan_sc.NoticeTouchBottomBorder();
                break;
        }

    }



    /// <summary>
    /// Same filters as enter, so contact is only kept with objects that could count as ground.
    /// </summary>
    void OnTriggerStay2D(Collider2D c)
    {
        if (c.gameObject.name.Equals("ChikaDokan(Clone)"))
        {
            isChikaDokan = true;
        }
        else if (c.gameObject.tag.Equals("Item"))
        {
            return;
        }
        else if (c.gameObject.name.Equals("Bath(Clone)"))
        {
            return;
        }
        else if (c.gameObject.name.Equals("KakushiHatenaBlock(Clone)"))
        {
            if (c.gameObject.GetComponent<PolygonCollider2D>().isTrigger)
            {
                return;
            }
        }


        Debug.Log("ashi:Stay");
        Debug.Log("ashi:stay#" + c.gameObject.name);


        isStay = true;
        stayCalled = true;
        isFlyng = false;

    }



    /// <summary>
    /// Exit uses the same filters, so an ignored object never clears ground contact.
    /// </summary>
    void OnTriggerExit2D(Collider2D c)
    {
        if (c.gameObject.tag.Equals("Item"))
        {
            return;
        }
        else if (c.gameObject.name.Equals("Bath(Clone)"))
        {
            return;
        }
        else if (c.gameObject.name.Equals("KakushiHatenaBlock(Clone)"))
        {
            if (c.gameObject.GetComponent<PolygonCollider2D>().isTrigger)
            {
                return;
            }
        }

        isExit = true;
        exitCalled = true;
        exitingGameObject = c.gameObject;

        // Computed right away on exit, so leaving ground shows as airborne in the same step
        // instead of after the next merge.
        IsFlyng();//滞在中のコリジョンExitで速報性のためExitで算出

        Debug.Log("ashi:Exit#" + c.gameObject.name);
    }


    /// <summary>
    /// Enterのとき：Exitの後の空中(vY 0)へ
    /// 
    /// isEnter isStay isFlyng
    /// False   False  True  ：着地させると誤検出
    /// False   True   False ：ブランコ着地誤検出されるがワイリーでは不要
    /// True    False  False　：ワイリーステージで必要
    /// and
    /// Exitのとき：
    /// </summary>
    /// <returns></returns>
    public bool IsFlyng()
    {
        /* 落ちる時、ブロックを踏んでいるフレームに、isEnter=0 異性が必要
         * 空中でフレンドリーファイアのとき、isFlyng =0　vY < 0のとき必要
         * vY >0のとき，またはブロックを踏んでるとき、isFlyng=0　がないとダメ。　
         */

        if (isExit && matan_sc.vY <= 0 && 0 < matan_rb.velocity.y)
        {
            isFlyng = false;
        }
        else if (!isEnter && !isStay)
        {
            isFlyng = true;
        }
        else
        {
            isFlyng = false;
        }
        return isFlyng;

    }

    /// <summary>
    /// Clears only isChikaDokan; the stay callback sets it again on each step the pipe is still
    /// touched.
    /// </summary>
    public void ResetFlagsPerFixedUpdate()
    {
        isChikaDokan = false;

    }


    /// <summary>
    /// PowerUp
    /// 
    /// NormalSize -> Step0 -> Step1 -> ... -> StepN  (N = 2, 3, ...)
    /// When PowerUp() occurres at Step0, then become Step1, StepN, StepN, ... as times of PowerUp() occurrence.
    /// </summary>
    /// <param name="nextMode">when state becomes,Step0, then nextModel equal "Mata". when state becomes,Step1, then it equals "Spam".st</param>
    public void PowerUp(string nextMode)
    {
        // Other modes leave the position as it is; "MARIO" is restored only through Damaged.
        switch (nextMode)
        {
            case "MATAN":
                tr.localPosition = MATAN_LOCALPOSITION;
                break;
            case "SPAM":
                tr.localPosition = SPAM_LOCALPOSITION;
                break;
        }
    }

    /// <summary>
    /// MarioDamaged
    /// 
    /// When it state is Step1 or StepN. then state becomes Step0.
    /// </summary>
    /// <param name="isDamaged">isDamaged has treu value when Matan touches Teki.</param>
    public void Damaged(bool isDamaged)
    {
        // Any damage returns to the small form's offset whatever the argument.
        tr.localPosition = MARIO_LOCALPOSITION;
    }

    public bool IsChikaDokan()
    {
        return isChikaDokan;
    }
}
