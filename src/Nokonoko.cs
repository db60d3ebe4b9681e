/*
 * Controls a walking enemy that can be stomped into a shell. It sleeps until the camera is within
 * 9 units horizontally. Once awake, each FixedUpdate saves the pre-physics position, asks the foot
 * child whether it is airborne, applies its own gravity, handles a pending shell launch and turns
 * when blocked. Collision callbacks use the saved position and velocity (pX, pY, vX, vY) to land,
 * bounce, turn or undo player bumps, while the head child reports stomps to TreadedOn. A drop, a
 * punch or an attack hit knocks it up and away upside down.
 */
using UnityEngine;

public class Nokonoko : MonoBehaviour
{
    private const float AWAKE_DISTANCE = 9.0f;
    private const float WALK_SPEED = 1.55f;
    private const float FREE_FALL_SPEED = 13.5f;
    private const float G = -50.0f;
    private const float TRIPING_OVER_GROUND_OFFSET = 0.486f;

    private const int TREADED_ON_FRAME = 20;
    private const int LAYER_DAMAGED_ENEMY = 16;
    private const int LAYER_PERFECT_GHOST = 22;
    private const float INDIRECT_DAMAGED_VY0 = 12.0f;
    private const float POSITION_Y_OFFSET = 0.25f;
    private const float KORA_SPEED = 10.6f;
    private const float DEFAULT_HEIGHT = 0.7567508f;
    private const float KORA_HEIGHT = 0.7567508f;
    private const int LAYER_ENEMY = 14;
    private Vector2 KORA_OFFSET;

    private GameObject camera;
    private Transform camera_tr;
    private Transform tr;
    private Rigidbody2D rb;
    private SpriteRenderer sp;
    private Animator an;
    private AudioSource aS;

    private GameManager gameManager;

    //  Child
    private GameObject ashi;
    private NokonokoAshi ashi_sc;
    private GameObject atama;
    private NokonokoAtama atama_sc;

    // 効果音
    private AudioClip se_indirectDamaged;
    private AudioClip se_treadedOn;

    // スプライト
    private Sprite sp_walk1;
    private Sprite sp_walk2;

    // コリジョン
    private BoxCollider2D cl;

    private GameObject matan;

    // 効果音
    private AudioClip se_kora_reflection;
    private AudioClip se_spam;

    public bool isFlyng { get; private set; }
    public bool enteringWall { get; private set; }
    public bool isTreadedOn { get; private set; }
    public bool isIndirectDamaged { get; private set; }
    public int walk_flag;
    public bool isNoticedPunched = false;
    public bool isSpam;
    public bool isPausing;
    public bool isFire;

    /// <summary>
    /// Velocity saved at the end of each FixedUpdate. Collision callbacks compare the new rigidbody
    /// velocity with it to detect bounces, and reuse it to restore the previous motion.
    /// </summary>
    public float vX { get; private set; }
    public float vY { get; private set; }
    public float pX { get; private set; }
    public float pY { get; private set; }
    public bool isSleeping { get; private set;} = true;
    public int treadedOnFrameCount { get; private set; }
    public float beforePY { get; private set; }

    /// <summary>
    /// "DEFAULT" walks and "KORA" is the shell. The first stomp sets KORA, and nothing in this
    /// class sets it back.
    /// </summary>
    public string mode;

    // Pauseの際に速度を格納する
    public Vector2 vCash;

    public float height;

    private void FixedUpdate() {
        Debug.Log("nokonoko#fixedupdate");

        if (this.isSleeping && Mathf.Abs(tr.position.x - camera_tr.position.x) > AWAKE_DISTANCE) {
            return;

        }else if (this.isSleeping && Mathf.Abs(tr.position.x - camera_tr.position.x) <= AWAKE_DISTANCE) {
            // Waking happens once: the enemy registers with GameManager, starts walking left at
            // 1.55, and moves itself and each child onto the enemy layer.
            this.isSleeping = false;
            gameManager.RegistMovingObject(gameObject);
            rb.velocity = new Vector2(-WALK_SPEED, 0);
            gameObject.layer = LAYER_ENEMY;
            foreach (Transform child in tr) {
                child.gameObject.layer = LAYER_ENEMY;
            }
        }

        // 一時停止中は止まる
        if (isPausing) {
            rb.velocity = Vector2.zero;
            return;
        }

        //  FixedUpdate前のリギッドボディの座標を格納する
        pX = rb.position.x;
        // pY holds the body height before this step's physics, and Grounding and the bounce
        // handlers snap back to it.
        beforePY = pY;
        pY = rb.position.y;

        // UpdateStatus must come before MoveY, so FreeFall runs only when the foot sensor reports
        // the enemy airborne or a spam hit has forced it.
        UpdateStatus();
        MoveY();

        if (isFire) {
            isFire = false;
            Fire();
        }

        // && binds before ||. A walker turns when its x speed is exactly 0, and a moving shell
        // turns when its x speed falls below 0.1.
        if(mode.Equals("DEFAULT") && rb.velocity.x == 0 ||
                mode.Equals("KORA") && isTreadedOn == false && Mathf.Abs(rb.velocity.x) < 0.1f) {
            Turn();
        }

        if (!isTreadedOn && mode.Equals("DEFAULT") && false == isSpam) {
            WalkAnimation();
        }

        //  次回のFixedUpdate用に現在の速度を格納しておく
        vX = rb.velocity.x;
        vY = rb.velocity.y;

        atama_sc.ResetFlagsPerFixedUpdate();
    }

    //  初期化
    public void Initialize(float x, float y) {
        // Must run before the first FixedUpdate, which uses the camera, rigidbody and children
        // found here by object name.
        this.camera = GameObject.Find("Main Camera");
        this.camera_tr = camera.GetComponent<Transform>();

        this.tr = GetComponent<Transform>();
        this.tr.position = new Vector3(x, y, 0);

        this.rb = GetComponent<Rigidbody2D>();
        this.gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

        this.ashi = this.tr.Find("NokonokoAshi").gameObject;
        this.ashi_sc = ashi.GetComponent<NokonokoAshi>();

        this.sp = GetComponent<SpriteRenderer>();
        this.an = GetComponent<Animator>();

        this.atama = this.tr.Find("NokonokoAtama").gameObject;
        this.atama_sc = atama.GetComponent<NokonokoAtama>();

        this.aS = GetComponent<AudioSource>();

        this.se_indirectDamaged = Resources.Load<AudioClip>("Sounds/SEs/koura_kill");
        this.se_treadedOn = Resources.Load<AudioClip>("Sounds/SEs/fumitsuke");

        this.sp_walk1 = Resources.Load<Sprite>("Images/Nokonoko");
        this.sp_walk2 = Resources.Load<Sprite>("Images/Nokonoko2");

        this.KORA_OFFSET = new Vector2(0f, -0.07f);

        this.cl = GetComponent<BoxCollider2D>();

        this.se_kora_reflection = Resources.Load<AudioClip>("Sounds/SEs/koura_reflection");

        this.height = DEFAULT_HEIGHT;


        this.se_spam = Resources.Load<AudioClip>("Sounds/SEs/spam_hit_enemy");

        // Seeding pY and vX gives Turn and the collision checks a leftward direction and a base
        // height before the first physics step.
        pY = y;
        vX = -WALK_SPEED;
        vY = 0;

        mode = "DEFAULT";
    }
    
    public void MoveY() {
        if (isFlyng) {
            FreeFall();
        }
    }

    // 自由落下
    public void FreeFall() {
        //  速度を求める
        float v = rb.velocity.y + G * Time.deltaTime;

        //  最大速度を超えたら
        if (v < -FREE_FALL_SPEED) {
            // With a 0.02 s step each call adds -1 to the vertical speed, so from rest the -13.5
            // cap is reached on the 14th call.
            v = -FREE_FALL_SPEED;
        }

        //  リジッドボディを操作する
        rb.velocity = new Vector2(rb.velocity.x, v);
    }

    private void OnCollisionEnter2D(Collision2D c) {
        // Landing: last step was falling and the new vertical speed is not negative, so vertical
        // speed is zeroed and the body returns to pY.
        if (vY < 0 && 0 <= rb.velocity.y) {
            Grounding();
        }

        // Player contact is handled only for an unstomped walker, or for a shell whose head saw no
        // stomp. A stomp itself arrives through the head trigger.
        if (c.gameObject.tag == "Player"
                && (mode.Equals("DEFAULT") && isTreadedOn == false || mode.Equals("KORA") && atama_sc.isTreadedOn == false)) {
            TouchPlayer(c.gameObject);
        } else if (c.gameObject.tag == "BottomBorder") {
            TouchBottomBorder();

        }else if (c.gameObject.tag.Equals("MarioAttack")) {
            SpamHitted();

        } else if (c.gameObject.tag.Equals("Enemy") && this.mode.Equals("KORA")) {
            KoraAttack();

        } else if (vX != rb.velocity.x || 0 < rb.velocity.y) { // 反射したとき
            if (isTreadedOn == false) {
                if(0 < rb.velocity.y || 1 <= Mathf.Abs(rb.velocity.x)) {
                    TripingOverGround();
                } else {
                    Turn();
                }
            }
        }
    }

    public void UpdateStatus() {
        if (isSpam) {
            this.isFlyng = true;
        } else {
            bool ashi_isFlyng = ashi_sc.IsFlyng();
            this.isFlyng = ashi_isFlyng;
        }
    }

    public void Grounding() {
        //  速度をゼロにする
        rb.velocity = new Vector2(rb.velocity.x, 0);
        //  基準位置に座標を変更する
        tr.position = new Vector2(rb.position.x, this.pY);

        if (isIndirectDamaged == true) {
            isIndirectDamaged = false;
        }

    }

    public void Turn() {
        Debug.Log("Nokonoko#Turn");

        // 速度を保持しつつ、Xのみ反転させる
        float sign = this.vX / Mathf.Abs(this.vX);

        // Direction comes from the saved vX rather than the current velocity: vX = -1.55 gives
        // sign -1 and a walker's new velocity of +1.55.
        if (this.mode.Equals("DEFAULT")) {
            rb.velocity = new Vector2(-sign * WALK_SPEED, 0);
        } else {
            this.aS.Stop();
            this.aS.PlayOneShot(this.se_kora_reflection);
            rb.velocity = new Vector2(-sign * KORA_SPEED, 0);
        }

        // 反転
        sp.flipX = !sp.flipX;
    }

    public void TripingOverGround() {
        Debug.Log("Nokonoko#TrinpingOverGround");

        // Y座標を固定しつつ足場から吹っ飛ばす
        float sign = rb.velocity.x / Mathf.Abs(rb.velocity.x);

        // With zero current x speed the division above gives no usable sign, so the saved vX
        // decides.
        if (rb.velocity.x == 0) {
            sign = this.vX / Mathf.Abs(this.vX);
        }

        Vector3 pos;
        Vector3 vel;
        if (mode.Equals("DEFAULT")) {
            // Position is rebuilt from pX and pY plus one step at full speed, cancelling the push
            // and keeping the pre-collision height.
            pos = new Vector3(pX + sign * WALK_SPEED * Time.deltaTime, this.pY);
            vel = new Vector3(sign * WALK_SPEED, 0, 0);
        } else {
            pos = new Vector3(pX + sign * KORA_SPEED * Time.deltaTime, this.pY);
            vel = new Vector3(sign * KORA_SPEED, 0, 0);
        }

        rb.velocity = vel;
        tr.position = pos;
    }

    //  マリオ本体が触れた場合
    public void TouchPlayer(GameObject matan) {
        if (matan.GetComponent<Matan>().isDrop) {
            SpamHitted(false);
            return;
        }
        switch (this.mode) {
            case "DEFAULT":
                Debug.Log("nokonoko#touchplayer:default");
                // IgnorePlayerCollision replays last step's motion, so bumping the player does not
                // change the walker's course.
                IgnorePlayerCollision();
                break;

            case "KORA":
                if (isTreadedOn == true) {  // 移動中でなければマリオを避ける
                    Debug.Log("nokonoko#touchplayer:甲羅発射");
                    // A resting shell snaps back to its pre-step position and is launched by Fire
                    // on the next FixedUpdate, away from this player.
                    this.tr.position = new Vector3(this.pX, this.pY);
                    isFire = true;
                    this.matan = matan;

                } else {
                    Debug.Log("nokonoko#touchplayer:甲羅攻撃成功");
                    IgnorePlayerCollision();
                }
                break;
        }
    }

    //  踏みつけられた時
    public void TreadedOn(GameObject matan_for_treadingOn) {
        if (matan_for_treadingOn.transform.parent.gameObject.GetComponent<Matan>().isDrop) {
            SpamHitted(false);
            return;
        }
        // Stomps cycle the states: a walker becomes a resting shell, a resting shell is fired away
        // from the player at 10.6, and a moving shell goes back to resting.
        if (this.mode.Equals("DEFAULT")) {
            Debug.Log("Nokonoko#TreadedOn:初踏まれ");
            this.mode = "KORA";
            this.rb.velocity = Vector2.zero;
            this.sp.sprite = Resources.Load<Sprite>("Images/Nokonoko_Kora");
            height = KORA_HEIGHT;
            // The shell sits 0.25 units lower, and the children shift their colliders through
            // their Kora methods.
            this.tr.position = new Vector3(this.tr.position.x, this.tr.position.y - POSITION_Y_OFFSET, 0);
            cl.offset = KORA_OFFSET;

            foreach (Transform child in this.tr) {
                child.gameObject.SendMessage("Kora", true);
            }
            this.isTreadedOn = true;

        } else if (this.isTreadedOn == true && this.mode.Equals("KORA")) {
            Debug.Log("nokonoko#treadedon:発射");

            this.isTreadedOn = false;
            
            // 残像を消す
            this.tr.position = new Vector3(this.pX, this.pY);

            if (matan_for_treadingOn.transform.parent.position.x < this.tr.position.x) {
                Debug.Log("Nokonoko#treadedOn:右に飛ばす");
                this.rb.velocity = new Vector3(KORA_SPEED, 0);
            } else {
                Debug.Log("Nokonoko#treadedOn:左に飛ばす");
                this.rb.velocity = new Vector3(-KORA_SPEED, 0);
            }

        } else if (this.isTreadedOn == false && this.mode.Equals("KORA")) {
            Debug.Log("nokonoko#treadedOn:甲羅停止");
            this.isTreadedOn = true;
            // 残像を消す
            this.tr.position = new Vector3(this.pX, this.pY);
            this.rb.velocity = Vector2.zero;
        } else {
            Debug.Log("nokonoko#treadedOn:異常");
        }

        this.aS.Stop();
        this.aS.PlayOneShot(this.se_treadedOn);
    }

    /// プレイヤーとの衝突を判定させない
    public void IgnorePlayerCollision() {
        //  現在の速度から一回のフレームで移動できる分の座標を予測する
        Vector2 v = new Vector2(pX + vX * Time.deltaTime, pY + vY * Time.deltaTime);
        // Projection example: pX = 10, vX = -1.55 and a 0.02 s step give x = 9.969.
        Vector2 vel = new Vector2(vX, vY);

        rb.velocity = vel;
        tr.position = v;
    }

    //  ポーズボタンorリスタートボタンが押されたときの挙動
    public void Pause(bool isPause) {
        if (isPause) {
            this.isPausing = true;

            //  アニメーションを停止する
            this.an.speed = 0;

            // 現在の速度を格納する
            this.vCash = this.rb.velocity;

            // 速度を初期化する
            this.rb.velocity = Vector2.zero;

        } else {
            Restart(true);
        }
    }

    public void Restart(bool isRestart) {
        // Restores vCash, which is (0, 0) if Pause(true) has never run.
        this.isPausing = false;

        // 格納した速度を戻す
        this.rb.velocity = this.vCash;

        // アニメーションを再開
        this.an.speed = 1;
    }

    /// <summary>
    /// Tagが"BottomBorder"のオブジェクトと接触したときの挙動
    /// </summary>
    public void TouchBottomBorder() {
        gameManager.NoticeDestroyed(gameObject);

        Destroy(gameObject);
    }

    /// <summary>
    /// 間接的なダメージ
    /// </summary>
    public void IndirectDamaged() {
        // Sends the enemy up and to the right at (3.1, 12) as an upside-down shell.
        // isIndirectDamaged stays set until the next Grounding, and layers are left as they are.
        this.isIndirectDamaged = true;

        this.aS.PlayOneShot(se_indirectDamaged);

        this.rb.velocity = new Vector2(WALK_SPEED * 2, INDIRECT_DAMAGED_VY0);

        an.enabled = false;

        this.sp.sprite = Resources.Load<Sprite>("Images/Nokonoko_Kora");

        this.height = KORA_HEIGHT;

        this.tr.position = this.tr.position - new Vector3(0, POSITION_Y_OFFSET);

        foreach (Transform child in this.tr) {
            child.gameObject.SendMessage("Kora", true);
        }

        this.sp.flipY = true;
    }

    /// <summary>
    /// 歩きモーション
    /// </summary>
    public void WalkAnimation() {
        if(walk_flag == 0) {
            this.sp.sprite = this.sp_walk1;
        } else {
            this.sp.sprite = this.sp_walk2;
        }
    }

    public void NoticePunched(bool isPunched) {
        Debug.Log("Nokonoko#noticePunched");

        IndirectDamaged();
    }

    public void SpamHitted(bool isSpam) {
        // The isSpam field is set to true whatever the argument, which makes UpdateStatus keep the
        // body airborne under FreeFall and stops WalkAnimation. The argument only picks the sound.
        this.isSpam = true;
        this.sp.sprite = Resources.Load<Sprite>("Images/Nokonoko_Kora");

        gameObject.layer = LAYER_PERFECT_GHOST;

        foreach (Transform child in this.tr) {
            child.gameObject.layer = LAYER_PERFECT_GHOST;

            child.gameObject.SendMessage("Kora", true);
        }

        this.height = KORA_HEIGHT;

        if (false == isSpam) {
            this.aS.PlayOneShot(se_indirectDamaged);
        } else {
            this.aS.PlayOneShot(se_spam);
        }

        this.rb.velocity = new Vector2(WALK_SPEED * 2, INDIRECT_DAMAGED_VY0);

        an.enabled = false;

        this.sp.flipY = true;


    }

    public void SpamHitted() {
        SpamHitted(true);
    }

    public void Fire() {
        this.isTreadedOn = false;

        if (this.matan == null) {
            this.matan = GameObject.Find("Matan(Clone)");
        }

        if (matan.transform.position.x < this.tr.position.x) {
            rb.velocity = new Vector3(KORA_SPEED, 0);
        } else {
            rb.velocity = new Vector3(-KORA_SPEED, 0);
        }
    }

    /// <summary>
    /// ワールドにおけるこのオブジェクトの高さを返す
    /// </summary>
    public float GetHeight() {

        return this.height;
    }

    /// <summary>
    /// ワールドにおけるこのオブジェクトの頭頂部のY座標を返す
    /// </summary>
    public float GetTop() {
        Debug.Log("nokonoko#getTop:(tr.position.y, top)=(" + tr.position.y + ", " + (tr.position.y + cl.offset.y + height / 2.0f) + ")");
        // Top is centre y plus collider y offset plus half the height. As a shell, with offset
        // -0.07 and height 0.7567508, that is about y + 0.308.
        return tr.position.y + cl.offset.y + this.height / 2.0f;
    }

    /// <summary>
    /// 甲羅状態で敵に当たった時、速度と座標を維持する
    /// </summary>
    public void KoraAttack() {
        // Replaces the collision's effect with last step's velocity and one step of motion from
        // pX/pY, so the shell keeps its course after striking an enemy.
        this.rb.velocity = new Vector2(vX, vY);
        tr.position = new Vector2(pX + Time.deltaTime * vX, pY + Time.deltaTime * vY);
    }
}
