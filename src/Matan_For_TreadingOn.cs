using UnityEngine;

/// <summary>
/// Stomp sensor: touching an enemy head marks a stomp that the body sensor reads to skip damage in
/// the same step.
/// </summary>
public class Matan_For_TreadingOn : UnityEngine.MonoBehaviour
{


    /// <summary>
    /// マリオのとき（所有者の基準点「頭」基準）
    /// </summary>
    Vector2 MARIO_LOCALPOSITION;
    /// <summary>
    /// マタンのとき（所有者の基準点「頭」基準）
    /// </summary>
    Vector2 MATAN_LOCALPOSITION;
    /// <summary>
    /// SPAMのとき（所有者の基準点「頭」基準）
    /// </summary>
    Vector2 SPAM_LOCALPOSITION;

    /// <summary>
    /// マタンのスクリプト
    /// </summary>
    Matan matan_sc;
    /// <summary>
    /// 位置情報
    /// </summary>
    Transform tr;

    /// <summary>
    /// 敵踏みつけ判定
    /// </summary>
    public bool isTreadingOnEnemy;

    // Start is called before the first frame update
    void Start()
    {
        // Head-relative offsets; the larger forms are one unit lower, matching the body sensor.
        MARIO_LOCALPOSITION = new Vector2(0.0f, -0.5f);//たんす調整
        MATAN_LOCALPOSITION = new Vector2(0.0f, -1f);//たんす調整
        SPAM_LOCALPOSITION = new Vector2(0.0f, -1f);//たんす調整

        matan_sc = this.GetComponent<Transform>().parent.gameObject.GetComponent<Matan>();
        tr = this.GetComponent<Transform>();
    }



    void FixedUpdate()
    {

    }






    void OnTriggerEnter2D(Collider2D c)
    {
        Debug.Log("matan_for_treadingon#enter:");
        if (c.gameObject.tag.Equals("Enemy"))
        {
            Debug.Log("@@@matan_for_treadingon#enter:enemy="+c.gameObject.name+", isDrop="+matan_sc.isDrop+", isDamaging="+matan_sc.isDamaging+", isThroughing="+matan_sc.isThroughing);
        }

        // A head touch counts as a stomp only outside the drop state; return stops the shell check
        // from also running.
        if (c.gameObject.tag.Equals("Enemy_Atama") && !matan_sc.isDrop)
        {
            Debug.Log("Matan_for_TreadingOn#enter:踏みつけ");
            isTreadingOnEnemy = true;

            matan_sc.TreadingOnEnemy(c.gameObject);
            return;
        }

        // While Matan is passing through, touching a shell kicks and fires it.
        if (c.gameObject.name.Equals("Nokonoko(Clone)") && !matan_sc.isDrop && matan_sc.isThroughing)
        {

            var nokonoko = c.gameObject.GetComponent<Nokonoko>();
            if (nokonoko.mode.Equals("KORA"))
            {
                matan_sc.KickKora();
                nokonoko.Fire();
            }
        }
    }


    void OnTriggerStay2D(Collider2D c)
    {
        Debug.Log("matan_for_treadingon#stay");
    }



    void OnTriggerExit2D(Collider2D c)
    {
        Debug.Log("matan_for_treadingon#exit");
    }


    
    /// <summary>
    /// The flag stays set until this reset, so the body sensor can read it during that step.
    /// </summary>
    public void ResetFlagsPerFixedUpdate()
    {
        isTreadingOnEnemy = false;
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
        tr.localPosition = MARIO_LOCALPOSITION;
    }
}
