/*
 * Pipe block whose behaviour follows the type that Initialize chooses from a level code. A GO pipe
 * lets the player sink in by holding down while standing over its mouth, then moves them to a
 * fixed position. A CHIKA pipe takes the player in through a child trigger and moves them
 * sideways, then places them below the exit pipe that GameManager returns and raises them out.
 * FixedUpdate runs these steps as a state machine over isActive, isEntering and isSpawning, with
 * the player on LAYER_PERFECT_GHOST and drawn behind until the move ends. Initialize has to run
 * before the first Update, because it creates the InputManager and caches this pipe's components.
 */
using UnityEngine;
using Tools;

/** 土管ブロック */
/** 縁しか当たり判定を設けていない。 */
public class Dokan : MonoBehaviour {

    private InputManager iM;
    private GameManager gameManager;
    private GameObject matan;
    private Matan matan_sc;
    private Transform matan_tr;
    private Transform tr;
    private SpriteRenderer sp;
    private AudioSource aS;
    private SpriteRenderer matan_sp;
    private Rigidbody2D matan_rb;
    /// <summary>
    /// Initialize sets PLANE, GO, FROM, CHIKA or UNKNOWN, and the rest of the code compares these
    /// strings. GO and CHIKA are turned back into PLANE once their warp has run.
    /// </summary>
    public string type; /** {PLANE, GO, FROM, CHIKA} */
    private float ENTERING_SPEED = 1.6f;
    private float ENTERING_TIME = 2.0f;
    public float entering_time; // 入場時間
    private int LAYER_PERFECT_GHOST = 22;
    private int LAYER_PLAYER = 13;
    private Vector3 from_position; /** from_yの真上にまたんを配置する */
    private SpriteRenderer from_sp; /** 出口下水管のスプライトレンダラー */
    private float ENTERING_OFFSET = 0.3f; 
    public bool isActive; // チッカさんの中に入ったか
    public bool isEntering; // まあむが中に入っている最中か
    private float SPAWN_SPEED = 2.0f;
    public bool isSpawning; // まあむが登場中か

    void Start() {
        matan = GameObject.Find("Matan(Clone)");
        matan_tr = matan.GetComponent<Transform>();
        matan_sc = matan.GetComponent<Matan>();
        matan_sp = matan.GetComponent<SpriteRenderer>();
        matan_rb = matan.GetComponent<Rigidbody2D>();
    }

    void Update() {
        // Input is polled every frame here and reset at the end of each FixedUpdate; the before_*
        // flags read in the collision callbacks come from this pair.
        iM.CheckPerUpdate();
    }

    void FixedUpdate() {

        if (matan == null)
            return;

            
        // GO sinks while isEntering and then warps once. CHIKA slides in while isEntering, then
        // Warp_ToFrom sets isSpawning, and Spawn raises the player each step until done. Warp and
        // Warp_ToFrom clear isActive and set type to PLANE, so each warp happens once.
        if (isActive && type.Equals("GO") && isEntering)
            Entering();
        else if (isActive && type.Equals("GO") && !isEntering)
            Warp();
        else if (isActive && type.Equals("CHIKA") && isEntering)
            Entering_Chika();
        else if (isActive && type.Equals("CHIKA") && !isEntering)
            Warp_ToFrom();
        else if (isSpawning)
            Spawn();

        iM.ResetPerFixedUpdate();
    }

    /** コードに応じて生成 */
    public void Initialize(string code, float x, float y)
    {
        // Only GO, FROM and CHIKA pipes play sounds, so only they get an AudioSource added.
        switch (code) {
            case "j":
                type = "PLANE";
                break;
            case "ja":
                type = "GO";
                gameObject.AddComponent<AudioSource>();
                aS = gameObject.GetComponent<AudioSource>();
                break;
            case "jb":
                type = "FROM";
                gameObject.AddComponent<AudioSource>();
                aS = gameObject.GetComponent<AudioSource>();
                break;
            case "k":
                type = "CHIKA";
                gameObject.AddComponent<AudioSource>();
                aS = gameObject.GetComponent<AudioSource>();
                break;
            default:
                type = "UNKNOWN";
                break;

        }

        iM = new InputManager();
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        tr = GetComponent<Transform>();
        sp = GetComponent<SpriteRenderer>();
        GetComponent<Transform>().position = new Vector3(x, y);
    }

    void OnCollisionStay2D(Collision2D c) {
        // 槽の上からマウスの左か下を押しっぱなしでも槽内に入れるので、
        // 入った一回だけSetPauseすると、槽内に入るまでの間に止まる問題が生じる。
        if (!type.Equals("GO"))
            return;

        // These flags are only logged; the entry test below uses the narrower ENTERING_OFFSET
        // bounds.
        bool isInsideX = (tr.position.x - 1 < matan_tr.position.x - matan_sc.karada_width / 2 && matan_tr.position.x + matan_sc.karada_width / 2 < tr.position.x + 1);
        bool isAbove = (tr.position.y < matan_sc.GetBottom());
        bool isDownPressed = (iM.before_down_down || iM.before_down_keep);
        Debug.Log("dokan#stay:type=" + type + ", " + c.gameObject.name + ",(x,y,down,active)=(" + isInsideX + "," + isAbove + "," + isDownPressed + "," + isActive + ")");
        if (c.gameObject.name.Equals("Matan(Clone)")) {
            if (iM.before_down_down || iM.before_down_keep) {
                // This test is stricter than isInsideX. With the pipe at x 5 and ENTERING_OFFSET
                // 0.3, the body must lie strictly between 4.3 and 5.7, so a body 1 wide needs its
                // centre between 4.8 and 5.2. Its bottom must also be above the pipe's y, and
                // isActive stops a second entry.
                if (tr.position.x - 1 + ENTERING_OFFSET < matan_tr.position.x - matan_sc.karada_width / 2 && matan_tr.position.x + matan_sc.karada_width / 2 < tr.position.x + 1 - ENTERING_OFFSET
                    && tr.position.y < matan_sc.GetBottom() && !isActive) {
                    gameManager.NoticeGoToUnderground();
                    isActive = true;
                    isEntering = true;
                    
                    // The player and every child go on LAYER_PERFECT_GHOST with sortingOrder -2 so
                    // they can pass down into the pipe, drawn behind it. Warp or Spawn restore
                    // layer 13 and order 100.
                    matan.layer = LAYER_PERFECT_GHOST;
                    foreach (Transform e in matan_tr)
                        e.gameObject.layer = LAYER_PERFECT_GHOST;
                    matan_sp.sortingOrder = -2;

                    aS.PlayOneShot(Resources.Load<AudioClip>("Sounds/SEs/damage"));
                }
            }
            
        }
    }
    
    /** あたり判定がistriggerだと上に乗っかれないので別で処理（oncollisionstay2dではだめ）*/
    private void TriggerStay2D(Collider2D c) {
        Debug.Log("Dokan#triggerstay:" + c.gameObject.name);
        // Reached through SendMessage from the Dokan_Trigger child. The player must be standing,
        // with vertical velocity exactly 0, and pressing right.
        if (c.gameObject.tag.Equals("Player") && matan_rb.velocity.y == 0 && iM.before_right && !isActive) {
            gameManager.NoticeGoToOverWorld();
            isActive = true;
            isEntering = true;

            matan.layer = LAYER_PERFECT_GHOST;
            foreach (Transform e in matan_tr)
                e.gameObject.layer = LAYER_PERFECT_GHOST;
            matan_sp.sortingOrder = -2;

            aS.PlayOneShot(Resources.Load<AudioClip>("Sounds/SEs/damage"));
        }
        
    }

    

    /** まあむがワープ入口である槽内へ入る */
    public void Entering() {
        // At ENTERING_SPEED 1.6 for just over ENTERING_TIME 2.0 seconds, the player sinks about
        // 3.2 units before isEntering is cleared and the timer reset.
        entering_time += Time.deltaTime;
        matan_tr.position = new Vector2(matan_tr.position.x, matan_tr.position.y - ENTERING_SPEED * Time.deltaTime);
        if (ENTERING_TIME < entering_time) {
            isEntering = false;
            entering_time = 0.0f;
        }
    }

    public void Warp() {
        // This fixed destination for GO pipes is the same point GetWarpPosition returns.
        matan_tr.position = new Vector2(-22.5f, 8);
        matan.layer = LAYER_PLAYER;
        foreach (Transform e in matan_tr)
            e.gameObject.layer = LAYER_PLAYER;
        matan_sp.sortingOrder = 100;
        isActive = false;
        type = "PLANE";
        // 普通の状態になる
    }

    /** まあむがチッカさんに入った */
    public void Entering_Chika() {
        entering_time += Time.deltaTime;
        // Same timing as Entering, but the player moves right instead of down.
        matan_tr.position = new Vector2(matan_tr.position.x + ENTERING_SPEED * Time.deltaTime, matan_tr.position.y);
        if (ENTERING_TIME < entering_time) {
            isEntering = false;
            entering_time = 0.0f;
        }
    }

    public void Warp_ToFrom() {
        isSpawning = true;
        isActive = false;
        type = "PLANE";
        // from_position and from_sp are kept for Spawn, which runs on this pipe rather than on the
        // exit pipe.
        Transform t = gameManager.GetFromChikaDokan();
        from_position = t.position;
        from_sp = t.gameObject.GetComponent<SpriteRenderer>();
        float offset_y = 0;
        // Modes other than MARIO, MATAN and SPAM keep offset 0.
        switch (matan_sc.mode) {
            case "MARIO":
                offset_y = 0.5f;
                break;
            case "MATAN":
                offset_y = 1;
                break;
            case "SPAM":
                offset_y = 1;
                break;
        }
        // The player starts 1.6 × 2.0 = 3.2 below the resting spot above the exit pipe. Example:
        // an exit at y 2 with sprite height 2 in mode MATAN gives resting y 2 + 1 + 1 = 4 and
        // start y 0.8.
        matan_tr.position = new Vector3(from_position.x, from_position.y + from_sp.bounds.size.y / 2 + offset_y - ENTERING_SPEED * ENTERING_TIME, matan_tr.position.z);

    }

    /** まあむが地上に出現するとき */
    public void Spawn() {
        Debug.Log("Dokan#Spawn");
        float offset_y = 0;
        switch (matan_sc.mode) {
            case "MARIO":
                offset_y = 0.5f;
                break;
            case "MATAN":
                offset_y = 1;
                break;
            case "SPAM":
                offset_y = 1;
                break;
        }
        // The player rises at SPAWN_SPEED 2 per second, so climbing back the 3.2 units takes about
        // 1.6 seconds.
        float next_matan_y = matan_tr.position.y + SPAWN_SPEED * Time.deltaTime;
        // On the step that would pass the resting height, y is clamped to it; that same step ends
        // spawning and restores the player's layer, order and input.
        if (from_position.y + from_sp.bounds.size.y / 2 + offset_y < next_matan_y) {
            next_matan_y = from_position.y + from_sp.bounds.size.y / 2 + offset_y;
            isSpawning = false;
            matan.layer = LAYER_PLAYER;
            foreach (Transform e in matan_tr)
                e.gameObject.layer = LAYER_PLAYER;
            matan_sp.sortingOrder = 100;
            matan_sc.iM.ResetPerFixedUpdate();
            // まあむの操作を認可する
            // まあむと着地判定を取る。
        }
        matan_tr.position = new Vector3(matan_tr.position.x, next_matan_y, matan_tr.position.z);
    }

    /** 行き先の場所を取得する */
    public Vector2 GetWarpPosition() {
        // GO returns the fixed Warp point whatever the pipe's position. CHIKA computes the start
        // point as Warp_ToFrom does, but from this pipe's own transform and sprite. Every other
        // type gives Vector2.zero.
        switch (type) {
            case "GO": // 居場所に関係なく、ここに飛ぶ
                return new Vector2(-22.5f, 8);
            case "CHIKA":
                float offset_y = 0;
                switch (matan_sc.mode) {
                    case "MARIO":
                        offset_y = 0.5f;
                        break;
                    case "MATAN":
                        offset_y = 1;
                        break;
                    case "SPAM":
                        offset_y = 1;
                        break;
                }
                return new Vector2(tr.position.x, tr.position.y + sp.bounds.size.y / 2 + offset_y - ENTERING_SPEED * ENTERING_TIME);
        }

        return Vector2.zero;
    }
}
