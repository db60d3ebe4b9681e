/*
 * Brick block that reacts when the player punches it. Each punch hits enemies standing on it.
 * Outside MARIO mode the block then breaks: it plays the break sound, turns clear, moves to layer
 * 22 and spawns fragments, and once the sound has finished it tells GameManager and destroys
 * itself. In MARIO mode it only bounces through Reaction. Initialize caches components and the
 * rest height, Start finds the player, and FixedUpdate does nothing until the player is found.
 */
using UnityEngine;
using Tools;

/** Prefabs/Rengaの属するブロック */
public class RengaBlock : MonoBehaviour {
    private Matan matan_sc;
    private AudioSource aS;
    private SpriteRenderer sp;
    private GameManager gameManager;
    private Transform tr;
    private bool isDestroying;
    private AudioClip se_break;
    private AudioClip se_punch;
    private int PERFECT_GHOST = 22;

    /** ジャンプの初速度 */
    private float V0 = 9.0f;
    /** ジャンプの加速度 */
    private float A = -72.0f;
    /** 初期高さ（y座標）*/
    private float pY0;
    /** いま現在のy方向の速度 */
    private float vY;
    private bool isReactioning; // ジャンプ中か
    
    void Start() {
        GameObject matan = GameObject.Find("Matan(Clone)");
        if (matan != null)
            matan_sc = matan.GetComponent<Matan>();
    }

    void FixedUpdate() {
        // While the block is bouncing, punches are not checked, so a held punch cannot restart the
        // bounce in mid-air.
        if (isReactioning) {
            Reaction();
            return;
        }

        if (matan_sc == null)
            return;
        // isDestroying stops a breaking block from being hit again while its sound plays.
        if (matan_sc.isPunching && matan_sc.GetPunchingBlock() == this.gameObject && !isDestroying) {
            float left = tr.position.x - sp.bounds.size.x / 2;
            float right = tr.position.x + sp.bounds.size.x / 2;
            foreach (GameObject e in gameManager.GetAllMovingObjects()) {
                if (e.tag.Equals("Enemy")) {
                    Vector2 p = e.GetComponent<Transform>().position;
                    Vector2 size = e.GetComponent<SpriteRenderer>().bounds.size;
                    float enemy_left = p.x - size.x / 2;
                    float enemy_right = p.x + size.x / 2;

                    // Same standing test as the question block: the x ranges overlap and the
                    // enemy's centre is between 0 and 1.2 above the block's.
                    if (left < enemy_right && enemy_left < right && 0 < p.y - tr.position.y && p.y - tr.position.y < 1.2f) {
                        e.SendMessage("NoticePunched", true);
                    }
                }
            }
            if (!matan_sc.mode.Equals("MARIO")) {
                isDestroying = true;
                aS.PlayOneShot(se_break);
                sp.color = Color.clear;
                gameObject.layer = PERFECT_GHOST;
                Action();
            } else { // マリオモードは何もしない状態で弾き返す
                Debug.Log("RengaBlock#FixedUpdate:非破壊");
                isReactioning = true;
            }

        } else if (isDestroying && !aS.isPlaying) {
            gameManager.NoticeDestroyed(this.gameObject);
            Destroy(this.gameObject);
        } 
    }

    public void Initialize(float x, float y) {
        GetComponent<Transform>().position = new Vector3(x, y);
        aS = GetComponent<AudioSource>();
        sp = GetComponent<SpriteRenderer>();
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        tr = GetComponent<Transform>();
        se_break = Resources.Load<AudioClip>("Sounds/SEs/break_block");
        se_punch = Resources.Load<AudioClip>("Sounds/SEs/punch_block");
        pY0 = tr.position.y;
        vY = V0;
    }

    /** 破壊されたときの処理 */
    public void Action() {
        ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Renga_Fragments"))).SendMessage("Initialize", tr.position);
    }


    /// <summary>
    /// Bottom-left corner from the sprite bounds; a 1 by 1 block at (3, 2) gives (2.5, 1.5).
    /// </summary>
    public Vector2 GetBottomLeft() {
        Vector2 size = sp.bounds.size;
        return new Vector2(tr.position.x - size.x / 2, tr.position.y - size.y / 2);
    }

    /** 叩かれた時のレスポンス */
    public void Reaction() {
        Debug.Log("RengaBlock#Reaction");
        // With V0 9 and A -72, the bounce peaks about 0.56 units up and lands after about 0.25 s.
        float nextVY = vY + A * Time.deltaTime;
        float nextPY = tr.position.y + nextVY * Time.deltaTime;
        // On landing the block snaps to pY0 and vY goes back to V0, so the next punch bounces the
        // same way.
        if (nextPY < pY0) {
            isReactioning = false;
            nextPY = pY0;
            vY = V0;
            tr.position = new Vector2(tr.position.x, nextPY);
            return;
        }

        Debug.Log("hatenablock#reaction:tr.position.y=" + tr.position.y + ", nextPY=" + nextPY);
        tr.position = new Vector2(tr.position.x, nextPY);
        vY = nextVY;
    }




}
