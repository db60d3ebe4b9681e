/*
 * Runs a block that gives out items while the player punches it. FixedUpdate checks Matan's punch
 * state. A punch on an active block, or a bump already in progress, runs SpawnNice, which spawns a
 * Nice prefab and credits Matan once per bump. A punch on a spent block only plays a sound.
 * Initialize must run first, since it finds the player and loads the prefab.
 */
using UnityEngine;

public class TenCoinBlock : MonoBehaviour
{
    private const float V0 = 9.0f;
    private const float A = -72.0f;
    private const float TIME_LIMIT = 3.0f;

    private Transform tr;
    private SpriteRenderer sp;
    private AudioSource aS;

    private Matan matan_sc;

    private GameObject prefab_nice;

    private AudioClip se_karaBlock;
    private AudioClip se_coin;

    private float pY0;
    private float vY;
    private float spawning_time;

    public bool isActive = true;
    public bool isMoving;
    public bool isFire;

    // Start is called before the first frame update
    void Start()
    {

    }

    void FixedUpdate() {
        Debug.Log("tencoinblock#fixed");
        // && binds before ||, so a bump in progress continues whatever the punch state.
        if (matan_sc.isPunching && matan_sc.GetPunchingBlock() == this.gameObject
                && this.isActive == true && this.isMoving == false || this.isMoving) {
            SpawnNice();
        } else if (matan_sc.isPunching && matan_sc.GetPunchingBlock() == this.gameObject
                && this.isActive == false) {
            PunchedKaraBlock();
        }
    }

    public void Initialize(float x, float y) {
        this.tr = GetComponent<Transform>();
        this.sp = GetComponent<SpriteRenderer>();
        this.aS = GetComponent<AudioSource>();
        this.matan_sc = GameObject.Find("Matan(Clone)").GetComponent<Matan>();

        this.prefab_nice = (GameObject)Resources.Load("Prefabs/Nice");

        this.se_karaBlock = Resources.Load<AudioClip>("Sounds/SEs/punch_block");
        this.se_coin = Resources.Load<AudioClip>("Sounds/SEs/coin");

        this.vY = V0;

        this.tr.position = new Vector3(x, y, 0);

        this.pY0 = this.tr.position.y;
    }

    public void SpawnNice() {
        if (this.isMoving == false) { // 生み出し始め
            Debug.Log("tencoinblock#spawnnice:アニメーション開始");
            this.isMoving = true;
            GameObject prefab_instance = Instantiate(this.prefab_nice);
            // The item is placed at the block's x, with its y rounded down to a whole unit.
            prefab_instance.SendMessage("Initialize", new Vector3(this.tr.position.x, Mathf.Floor(this.tr.position.y)));
            matan_sc.GetNice();
        }
        Debug.Log("tencoinblock#spawnnice:アニメーション");
        // spawning_time is never reset, so it totals bump time across all punches.
        this.spawning_time += Time.deltaTime;
        Animation();
    }

    public void PunchedKaraBlock() {
        Debug.Log("tencoinblock#punchedkarablock");
        this.aS.Stop();
        this.aS.PlayOneShot(this.se_karaBlock);
    }

    // 移動
    public void Animation() {

        //  速度計算
        float v = this.vY + A * Time.deltaTime;

        float newPY = 0;

        // Resting exactly at pY0 marks the start of a bump, so the launch speed resets to 9. With
        // -72 the block rises 9²/(2·72) ≈ 0.56 units and lands after 0.25 s.
        if (this.tr.position.y == pY0) {
            v = V0;
        }

        newPY = this.tr.position.y + v * Time.deltaTime;

        if (newPY < pY0) {
            newPY = this.pY0;
            this.isMoving = false;
        }

        // 移動
        this.tr.position = new Vector2(this.tr.position.x, newPY);

        // 速度設定
        this.vY = v;

        // After more than 3 s of total bumping, about twelve 0.25 s bumps, the block turns into an
        // empty block.
        if(TIME_LIMIT < this.spawning_time) {
            this.isActive = false;
            this.sp.sprite = Resources.Load<Sprite>("Images/KaraBlock");
        }
    }
}
