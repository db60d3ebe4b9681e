/*
 * Question block that, when the player punches it, hits enemies standing on it, bounces and
 * releases the item chosen by its code. Awake caches the components and finds the player and
 * GameManager, so Initialize can store the code and position, load the item prefabs and pick the
 * sound. FixedUpdate reacts only while the sprite is not KaraBlock. Action swaps the sprite to
 * KaraBlock and starts the bounce, and Reaction lands the block and spawns the item. Code gd
 * instead spawns its item and calls GetNice at the moment of the hit, only once.
 */
using System.Collections.Generic;
using UnityEngine;

/** Prefabs/ひゅーどろくんの属するブロック */
public class HatenaBlock : MonoBehaviour
{
    private Transform tr;
    private SpriteRenderer sp;
    private AudioSource aS;
    private Matan matan_sc;
    private GameManager gameManager;
    private List<GameObject> items;
    private string itemCode;
    private float V0 = 9.0f;
    private float A = -72.0f;
    private float pY0;
    private float vY;
    private bool isReactioning;
    private bool isNiceSpawned;

    void Awake() {
        tr = GetComponent<Transform>();
        items = new List<GameObject>();
        sp = GetComponent<SpriteRenderer>();
        aS = GetComponent<AudioSource>();
        matan_sc = GameObject.Find("Matan(Clone)").GetComponent<Matan>();
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        vY = V0;
    }

    void FixedUpdate()
    {
        if (matan_sc.isPunching && matan_sc.GetPunchingBlock() == this.gameObject && !sp.sprite.name.Equals("KaraBlock")) {


            // 踏んづけ
            float left = tr.position.x - sp.bounds.size.x / 2;
            float right = tr.position.x + sp.bounds.size.x / 2;
            foreach (GameObject e in gameManager.GetAllMovingObjects()) {
                if (e.tag.Equals("Enemy")) {
                    Vector2 p = e.GetComponent<Transform>().position;
                    Vector2 size = e.GetComponent<SpriteRenderer>().bounds.size;
                    float enemy_left = p.x - size.x / 2;
                    float enemy_right = p.x + size.x / 2;

                    // An enemy counts as standing on the block when the x ranges overlap and its
                    // centre is between 0 and 1.2 above the block's. With the block at y 3, an
                    // enemy at y 3.9 is hit and one at 4.3 is not.
                    if (left < enemy_right && enemy_left < right && 0 < p.y - tr.position.y && p.y - tr.position.y < 1.2f) {
                        e.SendMessage("NoticePunched", true);
                    }
                }
            }


            Action();
        }

        if (isReactioning)
            Reaction();

    }

    public void Initialize(string code, float x, float y) {
        itemCode = code;
        tr.position = new Vector2(x, y);
        // pY0 is the rest height that Reaction drops the block back to.
        pY0 = tr.position.y;
        switch (code) {
            case "ga":

                // For ga, index 0 is spawned in MARIO mode and index 1 in MATAN or SPAM mode. The
                // other codes use only index 0. An unlisted code leaves items empty and aS.clip
                // unset.
                items.Add((GameObject)Resources.Load("Prefabs/Fuwacchikun"));
                items.Add((GameObject)Resources.Load("Prefabs/Spam"));
                aS.clip = Resources.Load<AudioClip>("Sounds/SEs/item_spawn");
                break;
            case "gb":
                items.Add((GameObject)Resources.Load("Prefabs/Drop"));
                aS.clip = Resources.Load<AudioClip>("Sounds/SEs/item_spawn");
                break;
            case "gc":
                items.Add((GameObject)Resources.Load("Prefabs/Amazon_Box"));
                aS.clip = Resources.Load<AudioClip>("Sounds/SEs/item_spawn");
                break;
            case "gd":
                items.Add((GameObject)Resources.Load("Prefabs/Nice"));
                aS.clip = Resources.Load<AudioClip>("Sounds/SEs/coin");
                break;
        }
    }

    /** Hatena_Blockに対して使う */
    public void Action() {
        Debug.Log("HatenaBlock#Action:sprite.name=" + sp.sprite.name);
        // isReactioning stops a second bounce from starting while one is still running.
        if (!isReactioning && sp.sprite.name.Equals("HatenaBlock")) {
            isReactioning = true;
            // The item blocks play the item sound at the hit; the coin block's sound comes from
            // GetNice below.
            if (!itemCode.Equals("gd")) { // ビックリマークはSEの先打ちをする
                aS.PlayOneShot(aS.clip);
            }
        } else if (sp.sprite.name.Equals("KaraBlock")) {
            aS.PlayOneShot(aS.clip);
        }
        sp.sprite = Resources.Load<Sprite>("Images/KaraBlock");

        // ビックリマーク
        if (itemCode.Equals("gd") && !isNiceSpawned) {
            // The item is placed at the block's x and its y rounded down.
            Object.Instantiate(items[0]).SendMessage("Initialize", new Vector3(tr.position.x, Mathf.Floor(tr.position.y)));
            isNiceSpawned = true;
            matan_sc.GetNice();
        }

    }

    /** 叩いて上下にひょこっと動く処理 */
    public void Reaction() {
        // Explicit integration with V0 9 and A -72: the block rises about 9²/(2·72) ≈ 0.56 units,
        // peaks after 0.125 s and falls below pY0 after about 0.25 s.
        float nextVY = vY + A * Time.deltaTime;
        float nextPY = tr.position.y + nextVY * Time.deltaTime;
        if (nextPY < pY0) {
            isReactioning = false;
            // From here on aS.clip is the punch sound, so later plays of aS.clip give the
            // hard-block sound.
            aS.clip = Resources.Load<AudioClip>("Sounds/SEs/punch_block");
            nextPY = pY0;
            if (itemCode.Equals("gb") || itemCode.Equals("gc"))
                Object.Instantiate(items[0]).SendMessage("Initialize", new Vector3(tr.position.x, Mathf.Floor(tr.position.y)));
            else if (itemCode.Equals("ga")) {
                // Modes other than MARIO, MATAN and SPAM spawn nothing.
                switch (matan_sc.mode) {
                    // デフォルト　まあむがパワーアップしていない状態
                    case "MARIO":
                        Object.Instantiate(items[0]).SendMessage("Initialize", new Vector3(tr.position.x, Mathf.Floor(tr.position.y))); // ふわっちくん
                        break;
                    case "MATAN": // パワーアップ状態
                    case "SPAM":
                        Object.Instantiate(items[1]).SendMessage("Initialize", new Vector3(tr.position.x, Mathf.Floor(tr.position.y))); // そばちゃん
                        break;
                }
            }

        }

        Debug.Log("hatenablock#reaction:tr.position.y=" + tr.position.y + ", nextPY=" + nextPY);
        tr.position = new Vector2(tr.position.x, nextPY);
        vY = nextVY;
    }
    
}
