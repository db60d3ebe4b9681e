/*
 * Invisible hidden block that appears when the player's body jumps into it from below. Initialize
 * sets the position, makes the sprite clear, picks the item prefab name from the code and starts
 * in mode INVISIBLE. The first time the object named MatanKarada enters the trigger, its parent's
 * Matan and Rigidbody2D are cached. If IsEnteredFromBottom holds, Punched makes the collider
 * solid, shows the block, tells MatanKarada, plays the spawn sound, spawns the item and switches
 * mode to KARA. After that, FixedUpdate waits for the spawn sound to end before any punch plays
 * the hard-block sound.
 */
using UnityEngine;

// 判定がTriggerの場合、Triggerの外側へ移動する。
// 初回のみ。TriggerからPolygonへ変更し、触れるようにした。

/** かくしヒューちゃんブロック */
public class KakushiHatenaBlock : MonoBehaviour
{
    private Transform tr;
    private PolygonCollider2D cl;
    private Matan matan_sc;
    private Rigidbody2D matan_rb;
    private SpriteRenderer sp;
    private AudioSource aS;
    private MatanKarada matan_karada_sc;
    private int LAYER_PLAYER = 13;
    private string item;
    private AudioClip se_katai;
    private string mode; // (INVISIBLE, KARA)
    private bool isSpawning;

    
    void FixedUpdate()
    {
        // Punch sounds are held back while the spawn sound plays; once it stops, isSpawning is
        // cleared.
        if (isSpawning && aS.isPlaying)
            return;
        else if (isSpawning && !aS.isPlaying)
            isSpawning = false;

        if (matan_sc != null && matan_sc.isPunching && matan_sc.GetPunchingBlock() == this.gameObject && !isSpawning) {
            // アイテムを叩いているときはカタイ音を中止してしまう
            aS.Stop();
            aS.PlayOneShot(se_katai);
        }

    }

    public void Initialize(string code, float x, float y) {
        // 色が透明のスプライトを使う
        tr = GetComponent<Transform>();
        tr.position = new Vector3(x, y);
        cl = GetComponent<PolygonCollider2D>();
        sp = GetComponent<SpriteRenderer>();
        aS = GetComponent<AudioSource>();
        se_katai = Resources.Load<AudioClip>("Sounds/SEs/punch_block");
        sp.color = Color.clear;

        mode = "INVISIBLE";
        switch (code) {
            // Only code ic has an item; any other code stores UNKNOWN as the prefab name.
            case "ic": 
                item = "Amazon_Box";
                break;
            default:
                item = "UNKNOWN";
                break;
        }

    }



    /** 触れあったとき（複数が接触することは抑制）。*/
    private void OnTriggerEnter2D(Collider2D c) {
        Debug.Log("KakushiHatenaBlock#Enter:c.name=" + c.gameObject.name);
        // Other colliders are ignored, and the player references stay null until MatanKarada
        // touches the block.
        if (!c.gameObject.name.Equals("MatanKarada")) {
            Debug.Log("kakushihatenablock#enter:まあたん以外のため、スルー");
            return;
        }
        else if (c.gameObject.name.Equals("MatanKarada") && matan_sc == null) {
            // まあむの衝突オブジェクト（決められた形状）の場合は初回だけ情報を取得する
            Debug.Log("kakushihatenablock#enter:MatanKarada侵入初回");
            GameObject g = c.gameObject;
            GameObject matan = g.transform.parent.gameObject;
            matan_sc = matan.GetComponent<Matan>();
            matan_rb = matan.GetComponent<Rigidbody2D>();
            matan_karada_sc = g.GetComponent<MatanKarada>();
        }
        // Requiring mode INVISIBLE makes the block fire at most once, since Punched sets it to
        // KARA.
        if (IsEnteredFromBottom() && !isSpawning && mode.Equals("INVISIBLE")) {
            Debug.Log("kakushihatenablock#enter:底辺から侵入");
            Punched();
        }
        else
            Debug.Log("kakushihatenablock#enter:無視");
    }

    /** プレイヤーに気づかれた後 */
    public void Punched() {
        Debug.Log("kakushihatenaBlock#Punched");
        isSpawning = true;
        // Turning off isTrigger makes the block a solid collider from now on.
        cl.isTrigger = false;
        sp.color = Color.white;
        matan_karada_sc.PunchInvisibleKakushiHatenaBlock(this.gameObject);
        aS.PlayOneShot(Resources.Load<AudioClip>("Sounds/SEs/item_spawn"));
        ((GameObject)Object.Instantiate(Resources.Load("Prefabs/" + item))).SendMessage("Initialize", new Vector3(tr.position.x, Mathf.Floor(tr.position.y) + 0.5f));

        mode = "KARA";
    }

    /** 穴から侵入する場合のみ。叩く */
    public bool IsEnteredFromBottom() {
        // 進行方向が上向きでないなら棄却
        if (matan_rb.velocity.y <= 0)
            return false;
 
        
        // 当たり判定が十分入ってきている
        float p_x, a, b, left, right, r_left, r_right;
        // Fits a line through the previous position (pX, pY) and the current one and finds where
        // it crosses the block bottom at y − 0.5. Example: previous (0, 0) and current (1, 1) give
        // a = 1 and b = 0. A block at (2, 2.5) has its bottom at 2, so p_x is 2, the block spans
        // 1.5 to 2.5, and a body 1 wide spans 1.5 to 2.5, which returns true.
        if (matan_rb.position.x != matan_sc.pX) {
            a = (matan_rb.position.y - matan_sc.pY)/(matan_rb.position.x - matan_sc.pX);
            b = matan_sc.pY - a * matan_sc.pX;
            p_x = (tr.position.y - 0.5f - b) / a;
            left = tr.position.x - 0.5f;
            right = tr.position.x + 0.5f;
            r_left = p_x - matan_sc.karada_width / 2;
            r_right = p_x + matan_sc.karada_width / 2;
            Debug.Log("kakushihatenablock#IsEnteredFromBottom:fx = " + a + " x + " + b + ", 交点=" + p_x + ", (left,right)=(" + left + ", " + right + "), (m_left, m_right)=(" + r_left + ", " + r_right + ")");
            // Returns true when either edge of the body at the crossing lies within the block's
            // 1-unit width; && binds before ||.
            if (left <= r_right && r_right <= right || left <= r_left && r_left <= right) {
               return true; // 当たり判定が十分たまあむに踏みつけられた
            } else {
                return false;
            }
        } else {
            // With no horizontal motion the line is vertical, so the current x is used as the
            // crossing.
            p_x = matan_rb.position.x;
            left = tr.position.x - 0.5f;
            right = tr.position.x + 0.5f;
            r_left = p_x - matan_sc.karada_width / 2;
            r_right = p_x + matan_sc.karada_width / 2;
            Debug.Log("kakushihatenablock#IsEnteredFromBottom:fx = なし, 交点=" + p_x + ", (left,right)=(" + left + ", " + right + "), (m_left, m_right)=(" + r_left + ", " + r_right + ")");
            if (left <= r_right && r_right <= right || left <= r_left && r_left <= right) {
                return true; // 当たり判定が十分たまあむに踏みつけられた
            } else {
                return false;
            }
        }


    }
}
