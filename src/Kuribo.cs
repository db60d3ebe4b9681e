/*
 * Drives a walking enemy that stays asleep until it is near the camera (mode OVER) or the game
 * world is UNDERGROUND (mode UNDER), then registers with the GameManager and walks left. Each
 * FixedUpdate records position and velocity into pX/pY/vX/vY, keeping the previous step's values
 * in beforePY/beforeVX. The collision handlers compare the body's new velocity with these to
 * decide whether it landed, stumbled on the ground or was stopped and must turn. The child objects
 * KuriboAshi and KuriboAtama report ground contact and being stomped, and the enemy is defeated by
 * being flattened, knocked away or falling onto the bottom border.
 */
using UnityEngine;

using Tools;

public class Kuribo : MonoBehaviour {
    /// <summary>
    /// Horizontal distance in world units from the camera within which an OVER-mode enemy wakes.
    /// </summary>
    private float AWAKE_DISTANCE = 9f;
    /// <summary>
    /// G is the gravity added per second in FreeFall, FREE_FALL_SPEED caps the downward speed, and
    /// WALK_SPEED is the size of every walking velocity set here.
    /// </summary>
    private float WALK_SPEED = 1.55f, FREE_FALL_SPEED = 13.5f, G = -50f, TRIPING_OVER_GROUND_OFFSET = 0.486f;
    /// <summary>
    /// TREADED_ON_FRAME is how many FixedUpdate steps the flattened body stays before removal; each
    /// layer number is applied to this object and its direct children together.
    /// </summary>
    private int TREADED_ON_FRAME = 20, LAYER_DAMAGED_ENEMY = 16, LAYER_PERFECT_GHOST = 22;
    /// <summary>
    /// Upward starting speed when knocked away; the horizontal speed at that moment is twice
    /// WALK_SPEED.
    /// </summary>
    private float INDIRECT_DAMAGED_VY0 = 12f;
    private float HEIGHT = 0.4005086f;
    private int LAYER_ENEMY = 14;

    //--フィールド変数--
    // GameObjects
    private GameObject camera;
    // Components
    private Transform camera_tr, tr;
    private Rigidbody2D rb;
    private SpriteRenderer sp;
    private Animator an;
    private PauseDatasForKuribo pd;
    private AudioSource aS;

    private BoxCollider2D cl;

    // 他クラスのスクリプト
    private GameManager gameManager;
    private GameObject ashi;
    private KuriboAshi ashi_sc;
    private GameObject atama;
    private KuriboAtama atama_sc;

    // Audio Clips

    private AudioClip se_indirectDamaged;
    private AudioClip se_spam;

    // Booleans
    public int walk_flag;
    /// <summary>
    /// Set by NoticePunched and turned into IndirectDamaged at the start of the next unpaused
    /// FixedUpdate.
    /// </summary>
    public bool isNoticedPunched;
    // Strings
    public string mode;
    // Floats
    public float height;

    //--プロパティ--
    // Booleans
    public bool isSleeping { get; private set; } = true;
    public bool isFlyng { get; private set; }
    public bool enteringWall { get; private set; }
    public bool isTreadedOn { get; private set; }
    public bool isIndirectDamaged { get; private set; }
    public bool isPausing { get; private set; }
    // Floats
    public float vX { get; private set; }
    private float minVXAbs = 1000f;
    public float vY { get; private set; }
    public float pX { get; private set; }
    public float pY { get; private set; }
    // Integers
    public int treadedOnFrameCount { get; private set; }
    /// <summary>
    /// pY from the previous step; pY itself is the y that Grounding and TripingOverGround snap back
    /// to.
    /// </summary>
    public float beforePY { get; private set; }
    /// <summary>
    /// vX from the previous step; Turn and TripingOverGround use only its sign, so it must be
    /// nonzero when they run.
    /// </summary>
    public float beforeVX { get; private set; }

    //--メソッド--
    private void Start() {
        this.camera = GameObject.Find("Main Camera");
        this.camera_tr = camera.GetComponent<Transform>();

        this.tr = this.GetComponent<Transform>();
        this.rb = this.GetComponent<Rigidbody2D>();

        this.gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        // Both children are found by name, so KuriboAshi and KuriboAtama must be direct children,
        // or reading gameObject on the null result throws.
        this.ashi = this.tr.Find("KuriboAshi").gameObject;
        this.ashi_sc = ashi.GetComponent<KuriboAshi>();
        this.sp = this.GetComponent<SpriteRenderer>();
        this.an = this.GetComponent<Animator>();

        this.atama = this.tr.Find("KuriboAtama").gameObject;
        this.atama_sc = atama.GetComponent<KuriboAtama>();

        this.aS = this.GetComponent<AudioSource>();
        this.se_indirectDamaged = Resources.Load<AudioClip>("Sounds/SEs/koura_kill");

        this.height = this.HEIGHT;

        cl = this.GetComponent<BoxCollider2D>();

        this.se_spam = Resources.Load<AudioClip>("Sounds/SEs/spam_hit_enemy");
    }

    private void FixedUpdate() {
        Debug.Log("Kuribo#Fixed:(rb.p.x, rb.p.y)=(" + rb.position.x + ", " + rb.position.y + "), (rb.v.x, rb.v.y)=(" + rb.velocity.x + ", "
            + rb.velocity.y + ")");
        //初期状態でスリープ中-------------------------
        if ((this.isSleeping && Mathf.Abs(tr.position.x - camera_tr.position.x) > AWAKE_DISTANCE && this.mode.Equals("OVER")) ||
            (this.isSleeping && this.gameManager.world.Equals("OVERWORLD") && this.mode.Equals("UNDER"))) {
            // Still asleep: nothing else runs this step. OVER mode waits for the camera to come
            // within AWAKE_DISTANCE horizontally, and UNDER mode waits while the world is
            // OVERWORLD.
            Debug.Log("kuribo#fixedupdate:初期スリープ(" + this.mode + ")");
            return;
        } else if ((this.isSleeping && Mathf.Abs(tr.position.x - camera_tr.position.x) <= AWAKE_DISTANCE && this.mode.Equals("OVER")) ||
            (this.isSleeping && this.gameManager.world.Equals("UNDERGROUND") && this.mode.Equals("UNDER"))) {
            Debug.Log("kuribo#fixedupdate:初期スリープ解除(" + this.mode + ")");

            // Waking starts the walk to the left and moves this object and its direct children
            // onto the enemy layer.
            this.isSleeping = false;
            gameManager.RegistMovingObject(this.gameObject);
            this.rb.velocity = new Vector2(-this.WALK_SPEED, 0);
            this.vX = -this.WALK_SPEED;

            this.gameObject.layer = this.LAYER_ENEMY;
            foreach (Transform t in this.tr) {
                t.gameObject.layer = this.LAYER_ENEMY;
            }
        }

        //--一時停止-------------------------------
        if (this.isPausing) {
            // While paused, the body is held still every step and nothing else runs; Pause and
            // Restart save and restore its state.
            this.rb.velocity = new Vector2(0, 0);
            return;
        }
        //---------------------------------

        pX = rb.position.x; beforePY = pY; pY = rb.position.y; beforeVX = vX; vX = rb.velocity.x; vY = rb.velocity.y;

        // 間接的に倒されている場合，処理を終了する．座標・速度更新とフラグの変更を行ってから．
        if (!isIndirectDamaged && this.isNoticedPunched) {
            // Runs after the snapshot so the knock-away starts from current values; the
            // isIndirectDamaged guard makes it happen only once.
            IndirectDamaged();
        }

        UpdateStatus();

        // 踏まれたか否か
        if (isTreadedOn) {
            // Flattened: the body is held in place and counted; after 20 steps it is destroyed and
            // GameManager is told. The return skips gravity, turning and animation while
            // flattened.
            this.rb.velocity = Vector2.zero;
            this.treadedOnFrameCount++;
            if (this.TREADED_ON_FRAME <= this.treadedOnFrameCount) {
                Destroy(this.gameObject);
                this.gameManager.NoticeDestroyed(this.gameObject);
            }
            return;
        }

        MoveY();
        // 壁にぶつかって止まっていたら，もしくは画面端に達したら
        if (!isIndirectDamaged && rb.velocity.x == 0) {
            // A horizontal velocity of zero after physics means the body was stopped; Turn
            // reverses it relative to beforeVX. A knocked-away body keeps its launch velocity.
            Turn();
        }

        // 歩行アニメーション
        WalkAnimation();
    }

    public void Initialize(string code, float x, float y) {
        this.GetComponent<Transform>().position = new Vector3(x, y);
        // pY and beforeVX are seeded so that Grounding, TripingOverGround and Turn have a y and a
        // nonzero direction before the first snapshot.
        this.pY = y;
        this.beforeVX = -WALK_SPEED;
        // Codes A and Aa make an OVER enemy and Ab makes an UNDER one; any other code gives
        // UNKNOWN, which matches neither sprite case in TreadedOn.
        switch (code) {
            case "A":
            case "Aa":
                this.mode = "OVER";
                break;

            case "Ab":
                this.mode = "UNDER";
                break;

            default:
                this.mode = "UNKNOWN";
                break;
        }
        Debug.Log("kuribo#Initialize:mode=" + this.mode + ", spriteName="+this.GetComponent<SpriteRenderer>().sprite.name);
    }

    public void MoveX() {
        Debug.Log("Kuribo#MoveX");
        // Restores the recorded horizontal speed and zeroes the vertical one.
        this.rb.velocity = new Vector2(vX, 0);
        this.vX = rb.velocity.x;
    }

    public void MoveY() {
        // Gravity applies while airborne, and also on the ground while moving upward, because
        // KuriboAshi reports "not flying" whenever vertical velocity is positive.
        if (this.isFlyng) {
            FreeFall();
        } else {
            if (0 < rb.velocity.y) {
                FreeFall();
            }
        }
    }

    public void FreeFall() {
        // With a 0.02 s fixed step, vy 0 becomes 0 + (-50 × 0.02) = -1. By step 14 it would reach
        // -14, so it is clamped to -13.5.
        float vYNext = rb.velocity.y + this.G * Time.deltaTime;
        if (vYNext < -this.FREE_FALL_SPEED) { vYNext = -this.FREE_FALL_SPEED; }
        this.rb.velocity = new Vector2(rb.velocity.x, vYNext);
    }

    private void OnCollisionEnter2D(Collision2D c) {
        Debug.Log("kuribo#enter:" + c.gameObject.name);

        // Landing test: the last snapshot was falling (vY < 0) and this contact stopped the fall.
        if (this.vY < 0 && 0 <= rb.velocity.y) {
            Grounding();
        }

        // Player contact is ignored while flattened; the player and bottom-border cases return
        // before the stumble/turn check below.
        if (c.gameObject.tag == "Player" && !this.isTreadedOn) {
            TouchPlayer(c.gameObject);
            return;
        } else if (c.gameObject.tag == "BottomBorder") {
            TouchBottomBorder();
            return;
        } else if (c.gameObject.tag.Equals("MarioAttack")){
            IndirectDamaged(c.gameObject);
        } else if (c.gameObject.name.Equals("Nokonoko(Clone)")) {
            TouchNokonoko(c.gameObject);
        }
        // Resolves a contact that changed the horizontal speed from the snapshot vX or pushed the
        // body upward. For example, with vX -1.55 a new velocity of (-0.8, 0.3) is upward, so
        // TripingOverGround restores walking speed at y pY. A new velocity of (0.05, 0) is not
        // upward and its x is below 0.1 in size, so Turn runs.
        if ((this.vX != this.rb.velocity.x || 0 < rb.velocity.y) && !isTreadedOn) {
            if (0 < rb.velocity.y || 0.1f <= Mathf.Abs(rb.velocity.x) ) {
                Debug.Log("kuribo#tripingOverground:判定前速度=" + this.rb.velocity.ToString());
                TripingOverGround();
            } else {
                Turn();
            }
        } else {
            Debug.Log("kuribo#enter:その他");
        }
    }

    private void OnCollisionStay2D(Collision2D c) {
    }

    private void OnCollisionExit2D(Collision2D c) {
    }

    //--Collision時の処理--
    public void UpdateStatus() {
        if (this.isIndirectDamaged) {
            // A knocked-away body is always treated as airborne, so FreeFall keeps pulling it
            // down.
            this.isFlyng = true;
        } else {
            this.isFlyng = this.ashi_sc.IsFlyng();
        }
    }

    public void Grounding() {
        // Puts the body back at the y recorded in the last FixedUpdate and zeroes vertical speed;
        // x keeps the physics result.
        Vector2 nextPos = new Vector2(rb.position.x, this.pY);
        this.rb.velocity = new Vector2(rb.velocity.x, 0);
        this.tr.position = nextPos;
    }

    public void Turn() {
        Debug.Log("Kuribo#Turn");
        // b is the sign of beforeVX (±1), and the new velocity points the other way. For example,
        // beforeVX -1.55 gives b = -1 and a velocity of (1.55, 0).
        float b = this.beforeVX / Mathf.Abs(this.beforeVX);
        this.rb.velocity = new Vector2(-b * WALK_SPEED, 0);
    }

    public void TripingOverGround() {
        Debug.Log("kuribo#TrinpingOverGround");
        // A knocked-away body keeps its launch motion.
        if (isIndirectDamaged) { return; }
        float b = this.beforeVX / Mathf.Abs(this.beforeVX);

        // Advances x by one step of walking speed in the old direction and returns y to pY, so the
        // contact neither slows nor lifts the body.
        Vector2 nextPos = new Vector2(rb.position.x + b * WALK_SPEED * Time.deltaTime, this.pY);
        Vector2 nextV = new Vector2(b * WALK_SPEED, 0);

        this.rb.velocity = nextV;
        this.tr.position = nextPos;
    }

    //--Von時の処理--
    //プレーヤーに触れた時
    public void TouchPlayer(GameObject matan) {
        // A player marked isDrop knocks the enemy away; otherwise the contact is undone.
        if (matan.GetComponent<Matan>().isDrop) {
            IndirectDamaged();
            return;
        }
        IgnorePlayerCollision();
    }

    //踏まれた時
    public void TreadedOn() {
        this.gameObject.layer = this.LAYER_DAMAGED_ENEMY;
        foreach (Transform t in this.tr) {
            t.gameObject.layer = this.LAYER_DAMAGED_ENEMY;
        }
        // Fixes the body one step ahead along vX at the recorded pY.
        Vector2 nextPos = new Vector2(rb.position.x + vX * Time.deltaTime, pY);
        Vector2 nextV = new Vector2(0, 0);
        
        this.isTreadedOn = true;
        this.rb.velocity = nextV;
        this.tr.position = nextPos;

        // The animator is disabled so it cannot overwrite the flattened sprite. Modes other than
        // OVER and UNDER keep the current sprite, and the sound played is the clip assigned to
        // this AudioSource.
        this.an.enabled = false;
        switch (mode) {
            case "OVER":
                sp.sprite = Resources.Load<Sprite>("Images/Kuribo_Tsubure");
                break;
            case "UNDER":
                sp.sprite = Resources.Load<Sprite>("Images/ChikaKuribo_Tsubure");
                break;
        }
        aS.PlayOneShot(aS.clip);
    }

    //他の円屋と衝突した時
    public void IgnorePlayerCollision() {
        // Rebuilds the state as if the player contact had not happened: one step of the recorded
        // velocity from the recorded position.
        Vector2 nextPos = new Vector2(pX + vX * Time.deltaTime, pY + vY * Time.deltaTime);
        Vector2 nextV = new Vector2(vX, vY);
        this.rb.velocity = nextV;
        this.tr.position = nextPos;
    }

    public void Pause(bool isPause) {
        if (isPause) {
            this.isPausing = true;
            // Restart reads this snapshot, so Pause(true) must come before Pause(false); resuming
            // without a snapshot throws.
            this.pd = new PauseDatasForKuribo(this.gameObject);
            this.an.speed = 0;
            this.rb.velocity = Vector2.zero;
        } else {
            Restart();
        }
    }

    public void Restart() {
        this.isPausing = false;

        // Restores the flags, position, velocity and treadedOnFrameCount from the snapshot, and
        // restarts the animator at speed 1.
        this.isSleeping = this.pd.isSleeping;
        this.isFlyng = this.pd.isFlyng;
        this.enteringWall = this.pd.enteringWall;
        this.isTreadedOn = this.pd.isTreadedOn;
        this.vX = this.pd.vX; this.vY = this.pd.vY; this.pX = this.pd.pX; this.pY = this.pd.pY;
        this.treadedOnFrameCount = this.pd.treadedOnFrameCount;
        this.rb.velocity = this.pd.v;
        this.an.speed = 1;
    }

    //ゲームスペース下端から見えなくなった時
    public void TouchBottomBorder() {
        // Falling off the bottom removes the enemy at once, telling GameManager first.
        this.gameManager.NoticeDestroyed(this.gameObject);
        Destroy(this.gameObject);
    }

    //間接的に倒された時
    public void IndirectDamaged(GameObject spam) {
        // Setting this flag first blocks repeat calls from FixedUpdate and stops Turn and
        // TripingOverGround from changing the launch.
        this.isIndirectDamaged = true;
        this.gameObject.layer = this.LAYER_PERFECT_GHOST;
        foreach (Transform t in this.tr) {
            t.gameObject.layer = this.LAYER_PERFECT_GHOST;
        }
        // A null argument (punch, dropping player, KORA-mode Nokonoko) plays koura_kill; a
        // MarioAttack object plays the spam clip.
        if (spam == null) {
            this.aS.PlayOneShot(this.se_indirectDamaged);
        } else {
            this.aS.PlayOneShot(this.se_spam);
        }
        // The launch velocity is (3.1, 12); after that FreeFall pulls the body down while the
        // sprite shows upside down.
        this.rb.velocity = new Vector2(this.WALK_SPEED * 2, this.INDIRECT_DAMAGED_VY0);
        this.an.enabled = false;
        this.sp.flipY = true;
    }
    public void IndirectDamaged() {
        IndirectDamaged(null);
    }

    public void WalkAnimation() {
        if (this.walk_flag == 0) {
            this.sp.flipX = false;
        } else {
            this.sp.flipX = true;
        }
    }

    public void NoticePunched(bool isPunched) {
        Debug.Log("kuribo#noticePunched");
        // Only records the flag; FixedUpdate carries out the knock-away on its next unpaused step.
        isNoticedPunched = true;
    }

    public void TouchNokonoko(GameObject nokonoko) {
        // Only a Nokonoko in KORA mode defeats this enemy; other contacts go on to the caller's
        // stumble/turn check.
        if (!nokonoko.GetComponent<Nokonoko>().mode.Equals("KORA")) {
            return;
        }
        IndirectDamaged();
    }

    public float GetHeight() {
        return this.height;
    }

    public float GetTop() {
        // Top edge in world y. With y 2, offset 0 and height 0.4005086, this gives about 2.2003.
        return this.tr.position.y + cl.offset.y + height / 2;
    }
}
