/*
 * Runs a 2D player character by writing rb.velocity directly from its own acceleration constants.
 * Update polls an InputManager every rendered frame. Each FixedUpdate first checks the overriding
 * states (non-playable, fall miss, miss, pause, power-up or damage, clear), and each of these
 * returns early or hands over to a scripted sequence. Otherwise the step merges contact flags from
 * three child scripts, samples the position, picks a sprite for the current mode and pose, handles
 * crouch and throw input, then sets horizontal and vertical speed. At the end it clears the
 * per-step flags on the input manager, on itself and on the children. Other objects drive the rest
 * through public calls such as TreadingOnEnemy, PunchBlock, Damaged, PowerUp, Pause and Clear, and
 * the class reports misses, power-ups, drops and clears to a GameManager found by name. Power-ups
 * move mode from MARIO to MATAN to SPAM, damage sets it back to MARIO, and lives and the nice
 * counter are static.
 */
using System.Diagnostics;
using UnityEngine;
using Tools;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Needs a Rigidbody2D, AudioSource, Animator and SpriteRenderer on the same object, plus the three
/// named child objects looked up in Start.
/// </summary>
public class Matan : MonoBehaviour {
    /// <summary>
    /// Horizontal tuning in units per second. Walking accelerates at 16/s² toward a 6/s cap and
    /// dashing at 20/s² toward a 10/s cap. With a 0.02 s step a dash from rest gains 0.4 per step
    /// and reaches 10 after 25 steps.
    /// </summary>
    private float WALK_A = 16f;
    private float DASH_A = 20f;
    private float WALK_SPEED = 6f;
    private float DASH_SPEED = 10f;
    /// <summary>
    /// Deceleration used when no arrow is held, signed against the direction of travel. With a 0.02
    /// s step it removes 0.5 of speed per step.
    /// </summary>
    private float STOP_A = -25f;
    /// <summary>
    /// A held jump keeps the light JUMP_G for at most 0.3 s after a JUMP_V0 launch, so the rise
    /// slows from 13.5 to 13.5 - 13.5*0.3 = 9.45 before the much stronger G in FreeFall takes over.
    /// </summary>
    private float MAX_JUMP_SECOND = 0.3f;
    private float JUMP_V0 = 13.5f;
    private float JUMP_G = -13.5f;
    private float FREE_FALL_SPEED = 13.5f;
    /// <summary>
    /// Upper bound, in seconds, on the apex hover in FreeFallFlyng.
    /// </summary>
    private float FREE_FALL_FLYNG_TIME = 0.1f;
    /// <summary>
    /// Gravity used by FreeFall. Together with FREE_FALL_SPEED it means a fall from rest reaches
    /// the 13.5 cap in 0.135 s.
    /// </summary>
    private float G = -100f;
    private float GROUNDING = 1000f;
    private string SE_JUMP = "Sounds/SEs/mario_jump";
    /// <summary>
    /// Launch speed used instead of JUMP_V0 when the horizontal speed is exactly DASH_SPEED at
    /// take-off.
    /// </summary>
    private float DASH_JUMP_V0 = 15.5f;
    private float DASH_JUMP_G = -35.15f;
    /// <summary>
    /// Brake pushes toward the held direction at 37/s² on the ground and 50/s² in the air. A
    /// reversal only counts as a brake while the speed is above BRAKE_SPEED.
    /// </summary>
    private float BRAKE_A = -37f;
    private float BRAKE_A_FLYNG = -50f;
    private float BRAKE_SPEED = 5f;
    /// <summary>
    /// Fractional heights added to the floored y in TripingOverGround, one per mode, so the snapped
    /// feet sit at a fixed offset inside a unit cell.
    /// </summary>
    private float TRIPING_OVER_GROUND_OFFSET_MATAN = 0.485001f;
    private float TRIPING_OVER_GROUND_OFFSET_MARIO = 0.014999f;
    private float TRIPING_OVER_GROUND_OFFSET_SPAM = 0.5149998f;
    /// <summary>
    /// Bounce factor for a head hit: the new vertical speed is -0.4 times last step's vY, so
    /// hitting at 8 leaves -3.2.
    /// </summary>
    private float PUNCH_FRICTION = -0.4f;
    private float PUNCH_NANAME_OFFSET = 0.03f;
    private float PUNCH_OFFSET = 0.1f;
    /// <summary>
    /// Layer indices swapped onto this object and its children: normal play, recently damaged, and
    /// the ghost layer used during a miss or clear.
    /// </summary>
    private int LAYER_PLAYER = 13;
    private int LAYER_DAMAGED_PLAYER = 17;
    private int LAYER_GHOST = 19;
    private string SE_MISS = "Sounds/SEs/miss";
    /// <summary>
    /// Miss hop: after MISS_DELAY the body is launched at 35 up and pulled by -130, so it peaks
    /// after about 0.27 s and about 4.7 units higher.
    /// </summary>
    private float MISS_JUMP_V0 = 35f;
    private float MISS_G = -130f;
    /// <summary>
    /// Upward speed given by a stomp when the horizontal speed is not exactly DASH_SPEED.
    /// </summary>
    private float TREADING_ON_ENEMY_VY0 = 13.5f;
    private string IMAGE_MARIO_IDLING = "Images/Mario_Idling";
    private string IMAGE_MARIO_BRAKE = "Images/Mario_Brake";
    private string IMAGE_MARIO_CLEAR = "Images/Mario_Clear";
    private string IMAGE_MARIO_DASH1 = "Images/Mario_Dash1";
    private string IMAGE_MARIO_DASH2 = "Images/Mario_Dash2";
    private string IMAGE_MARIO_DASH3 = "Images/Mario_Dash3";
    private string IMAGE_MARIO_JUMP = "Images/Mario_Jump";
    private string IMAGE_MARIO_MISS = "Images/Mario_Miss";
    private string IMAGE_MATAN_IDLING = "Images/Mini_Matan";
    private string IMAGE_MATAN_BRAKE = "Images/MiniMatan_Brake";
    private string IMAGE_MATAN_CLEAR = "Images/MiniMatan_Clear";
    private string IMAGE_MATAN_DASH1 = "Images/MiniMatan_Dash1";
    private string IMAGE_MATAN_DASH2 = "Images/MiniMatan_Dash2";
    private string IMAGE_MATAN_DASH3 = "Images/MiniMatan_Dash3";
    private string IMAGE_MATAN_JUMP = "Images/MiniMatan_Jump";
    private string IMAGE_MATAN_MISS = "Images/MiniMatan_miss";
    private string IMAGE_SPAM_IDLE = "Images/SpamMatan";
    private string IMAGE_SPAM_BRAKE = "Images/SpamMatan_Brake";
    private string IMAGE_SPAM_JUMP = "Images/SpamMatan_Jump";
    private string IMAGE_SPAM_DASH1 = "Images/SpamMatan_Dash1";
    private string IMAGE_SPAM_DASH2 = "Images/SpamMatan_Dash2";
    private string IMAGE_SPAM_DASH3 = "Images/SpamMatan_Dash3";
    private string IMAGE_SPAM_SHITDOWN = "Images/SpamMatan_ShitDown";
    private string IMAGE_SPAM_THROW = "Images/SpamMatan_Throw";
    private string IMAGE_SPAM_CLEAR = "Images/SpamMatan_Clear";
    private string IMAGE_POWERUP = "Images/Matan_Revolution";
    /// <summary>
    /// Codes compared with animation_status in ForAnimationPerFixedUpdate and Animation(bool).
    /// AN_BRAKE has no initializer, so it holds 0.
    /// </summary>
    private int AN_CLEAR = 1;
    private int AN_DASH1 = 2;
    private int AN_DASH2 = 3;
    private int AN_DASH3 = 4;
    private int AN_IDLE = 5;
    private int AN_JUMP = 6;
    private int AN_MISS = 7;
    private int AN_SHITDOWN = 8;
    private int AN_THROW = 9;
    private int AN_BRAKE;
    /// <summary>
    /// Upward shift when MARIO becomes MATAN. It matches the change of GetHeightUnderCenter from
    /// 0.5 to 1, so the bottom stays on the same ground.
    /// </summary>
    private float MARIO_MATAN_PY_OFFSET = 0.5f;
    /// <summary>
    /// Animator PowerUpSpeed during power-up and damage; FinishPowerUpAnimation sets it back to 1.
    /// </summary>
    private float POWERUP_ANIMATION_SPEED = 0.8f;
    /// <summary>
    /// Ground friction for MoveX_ShitDown while crouched; the slide loses 0.37 of speed per 0.02 s
    /// step.
    /// </summary>
    private float FRICTION = -18.5f;
    /// <summary>
    /// The throw lock counts physics steps in CheckThrow. A new throw also needs
    /// gameManager.GetSpamThrowCount() below MAX_SPAM_THROW_COUNT.
    /// </summary>
    private int THROW_COUNT = 7;
    private int MAX_SPAM_THROW_COUNT = 2;
    /// <summary>
    /// Number of Walk calls that hold the current speed after B is released above walking speed,
    /// before slowing starts.
    /// </summary>
    private int DECELERATE_DELEY_COUNT = 7;
    /// <summary>
    /// Length of the stomp window in Jump. Space can turn a stomp into a held jump only while
    /// treading_on_enemy_count is below this value.
    /// </summary>
    private int TREADING_ON_ENEMY_JUMP_COUNT = 3;
    /// <summary>
    /// Blink after damage lasts 2 s and toggles visibility each time the elapsed time crosses a
    /// multiple of 0.075 s.
    /// </summary>
    private float THROUGHING_SECOND = 2f;
    private float THROUGHING_FLASH_INTERVAL = 0.075f;
    /// <summary>
    /// Gap kept between the enemy's top and the feet after TreadingOnEnemy.
    /// </summary>
    private float TREADING_ON_ENEMY_POSITION_Y_OFFSET = 0.1f;
    /// <summary>
    /// Drop effect lasts 10 s and steps the DROP_COLORS index on each 0.075 s boundary.
    /// </summary>
    private float DROP_TIME = 10f;
    private float DROP_ANIMATION_INTERVAL = 0.075f;
    /// <summary>
    /// Seconds the miss pose stays in place before the miss hop starts.
    /// </summary>
    private float MISS_DELAY = 0.9f;
    /// <summary>
    /// Clear sequence timing: slide down the pole at 6.5/s with the phase lasting at least 1 s,
    /// then hold the turned pose for 0.6 s.
    /// </summary>
    private float POLE_VY = 6.5f;
    private float POLE_TIME = 1f;
    private float CLEAR_FLIPX_TIME = 0.6f;
    private float RANMARU_SPAWN_TIME = 4.8f;

    /// <summary>
    /// mode has a private setter and only receives these three values in this class: the
    /// initializer, PowerUp and FinishPowerUpAnimation.
    /// </summary>
    private const string MODE_MARIO = "MARIO";
    private const string MODE_MATAN = "MATAN";
    private const string MODE_SPAM = "SPAM";
    /// <summary>
    /// Codes a caller passes to PunchBlock: head hit, corner slip, or switching from a slip back to
    /// a head hit.
    /// </summary>
    private const string PUNCH = "PUNCH";
    private const string NOT_PUNCH = "NOT_PUNCH";
    private const string CORRECT_PUNCH = "CORRECT_PUNCH";
    /// <summary>
    /// Values of revolution_param that PowerUpAnimation tests; any other value selects the sprite
    /// of the mode being entered.
    /// </summary>
    private const int REVOLUTION_MARIO = -1;
    private const int REVOLUTION_MINIMATAN = 0;
    /// <summary>
    /// Pose codes stored in animation_code and turned into sprites per mode by Animation().
    /// </summary>
    private const string AN_CODE_IDLE = "IDLE";
    private const string AN_CODE_BRAKE = "BRAKE";
    private const string AN_CODE_CLEAR = "CLEAR";
    private const string AN_CODE_MISS = "MISS";
    private const string AN_CODE_JUMP = "JUMP";
    private const string AN_CODE_DASH1 = "DASH1";
    private const string AN_CODE_DASH2 = "DASH2";
    private const string AN_CODE_DASH3 = "DASH3";
    private const string AN_CODE_SHITDOWN = "SHITDOWN";
    private const string AN_CODE_THROW = "THROW";

    //主別でサイズや見た目が異なる物はゲームオブジェクト自体を分ける。マリオの場合は空のゲームオブジェクトMatanを作成してその子として置く。
    public string mode { get; private set; } = "MARIO";

    //感覚的には加速度
    public bool isFlyng { get; private set; }
    /// <summary>
    /// True from take-off until the rise ends by release, timeout, landing or a head hit. While it
    /// is true, MoveY sends control to Jump instead of FreeFall.
    /// </summary>
    public bool isJumping { get; private set; }
    public bool isFreeFallingAfterJumping { get; private set; }
    /// <summary>
    /// FixedUpdate keeps calling PowerUpAnimation while isPowerUp or isDamaging is true. It runs
    /// FinishPowerUpAnimation once isPowerUpFinished or isDamagingFinished is set. Nothing in this
    /// class sets either Finished flag, nor sets isPowerUp or isDamaging back to false.
    /// </summary>
    public bool isPowerUp;
    public bool isPowerUpFinished;
    public bool isBraking { get; private set; }
    public bool isFreeFallFlyng { get; private set; }
    public bool isPunching { get; private set; }
    public bool isTripingOverGround { get; private set; }
    public bool isMovingX { get; private set; }
    public bool isMissing { get; private set; }
    /// <summary>
    /// Starts true so the first MissAnimation steps wait out MISS_DELAY. It becomes false when the
    /// hop launches, and nothing in this class sets it back.
    /// </summary>
    public bool isMissStart { get; private set; } = true;
    /// <summary>
    /// While true, FixedUpdate returns before any movement. Pause, PauseForWarp, Restart,
    /// RestartForWarp and Spawn toggle it.
    /// </summary>
    public bool isPausing { get; private set; }
    /// <summary>
    /// Set by CheckShitDown. While crouched on the ground the arrows are ignored and MoveX_ShitDown
    /// applies friction instead.
    /// </summary>
    public bool isShitDowning;
    public bool isThrowing;
    public bool isDamaging;
    public bool isDamagingFinished;
    public bool isThroughing;
    public bool isDrop;
    public bool isClear;
    public bool isDecelerating;
    /// <summary>
    /// Walk sets this on every over-speed step, and the end of each full step clears it. MoveX
    /// reads it to drop a pending deceleration delay once Walk stops handling an over-speed.
    /// </summary>
    public bool decelerationCalled;
    /// <summary>
    /// Set by TreadingOnEnemy. While true, CombineCollisionInformation reports the body as grounded
    /// and MoveY routes to Jump, which counts the stomp window with treading_on_enemy_count.
    /// </summary>
    public bool isTreadingOnEnemy_Jump;
    public bool isNonPlayable; //「未動可能(non-playable)」状態。MarioPadで動くマリオが点滅してる時は触れてもダメージ判定にならない。フラグ立ってる時が未動可能状態
    public bool isTimeOver = true;

    private bool isFallMiss; //フリーフォール落下ミス アニメーションはしない。一瞬で消去

    //x
    public float vX { get; private set; }

    //y
    public float vY { get; private set; }

    /// <summary>
    /// Seconds spent in the held rise. It is compared with MAX_JUMP_SECOND and reset to 0 when the
    /// rise ends by timeout, release or landing.
    /// </summary>
    public float jump_time { get; private set; }
    /// <summary>
    /// Seconds spent hovering in FreeFallFlyng, compared with FREE_FALL_FLYNG_TIME.
    /// </summary>
    public float free_fall_flyng_time { get; private set; }
    /// <summary>
    /// Rigidbody position sampled once per full FixedUpdate, before velocities change. Damaged,
    /// PowerUp, GetAmazon and TripingOverGround rebuild the transform from these values.
    /// </summary>
    public float pY { get; private set; }
    public float pX { get; private set; }
    /// <summary>
    /// Horizontal speed recorded on the first step of a brake.
    /// </summary>
    public float brake_v0 { get; private set; }

    /// <summary>
    /// Horizontal size used by the corner slip in PunchBlock to place the body beside a block.
    /// </summary>
    public float karada_width = 0.7f;
    /// <summary>
    /// Starts at 5, which is AN_IDLE.
    /// </summary>
    public int animation_status = 5;
    public float clearAnimation_time;
    /// <summary>
    /// Step of the clear sequence in ClearAnimation: 0 pole slide, 1 turn, 2 jump off, 3 walk; any
    /// higher value does nothing.
    /// </summary>
    public int clearAnimationFase;
    /// <summary>
    /// Velocity integrated by hand during the jump-off phase of the clear sequence.
    /// </summary>
    public Vector2 clearFreeFall_v;

    //components
    Transform tr;
    /// <summary>
    /// Every movement method writes its velocity, and the clear and punch code write its position.
    /// </summary>
    public Rigidbody2D rb { get; private set; }
    AudioSource aS;
    public Tools.InputManager iM;
    GameManager gameManager;
    Animator an;
    SpriteRenderer sp;
    Tools.PauseDatasForMatan pd;

    GameObject karada;
    MatanKarada karada_sc;
    GameObject ashi;
    MatanAshi ashi_sc;
    AudioClip se_mini_jump;
    AudioClip se_miss;
    /// <summary>
    /// Script on the child named Matan_For_TreadingOn. Damage, blink and drop leave that child's
    /// layer as it is.
    /// </summary>
    Matan_For_TreadingOn enemy_sc;

    Sprite sprite_mario_idle;
    Sprite sprite_mario_brake;
    Sprite sprite_mario_miss;
    Sprite sprite_mario_clear;
    Sprite sprite_mario_jump;
    Sprite sprite_mario_dash1;
    Sprite sprite_mario_dash2;
    Sprite sprite_mario_dash3;
    Sprite sprite_matan_idle;
    Sprite sprite_matan_brake;
    Sprite sprite_matan_miss;
    Sprite sprite_matan_clear;
    Sprite sprite_matan_jump;
    Sprite sprite_matan_dash1;
    Sprite sprite_matan_dash2;
    Sprite sprite_matan_dash3;
    Sprite sprite_spam_idle;
    Sprite sprite_spam_brake;
    Sprite sprite_spam_clear;
    Sprite sprite_spam_jump;
    Sprite sprite_spam_dash1;
    Sprite sprite_spam_dash2;
    Sprite sprite_spam_dash3;
    Sprite sprite_spam_shitDown;
    Sprite sprite_spam_throw;
    Sprite sprite_revolution;

    AudioClip se_damage;
    AudioClip se_nice;
    AudioClip se_1up;
    AudioClip se_kora_kick;
    AudioClip se_power_up;
    AudioClip se_throw;

    /// <summary>
    /// Pose chosen from animation_status each step and read by Animation() to pick the sprite.
    /// </summary>
    string animation_code = AN_CODE_IDLE;
    /// <summary>
    /// Physics steps since the current throw began; CheckThrow compares it with THROW_COUNT.
    /// </summary>
    float throwCount;
    int deceleration_count;
    int treading_on_enemy_count;
    float throughing_time;
    float drop_time;
    int drop_index;
    float miss_time;

    /// <summary>
    /// Spawn point of a thrown object relative to the body while facing right; ThrowSpam negates x
    /// when facing left.
    /// </summary>
    Vector2 SPAM_MOUTH_POSITION_OFFSET;
    Color32[] DROP_COLORS;
    /// <summary>
    /// One saved velocity shared by Pause, Damaged and PowerUp, and restored by Restart(bool) and
    /// FinishPowerUpAnimation. Each save overwrites the previous one.
    /// </summary>
    public Vector2 vCash;

    /// <summary>
    /// Static, so both values outlive this object and are shared by every instance. GetNice wraps
    /// niceCount at 100, and Respawn overwrites life.
    /// </summary>
    public static int niceCount = 0;
    public static int life = 3;


    // Start is called before the first frame update
    void Start() {
        UnityEngine.Debug.Log("matan#start");
        UnityEngine.Debug.Log("@" + this.gameObject);
        // Needs children named MatanKarada, MatanAshi and Matan_For_TreadingOn and a scene object
        // named GameManager. Find returns null for a missing one, and the member access that
        // follows then throws.
        tr = GetComponent<Transform>();
        rb = GetComponent<Rigidbody2D>();
        aS = GetComponent<AudioSource>();
        karada = tr.Find("MatanKarada").gameObject;
        karada_sc = karada.GetComponent<MatanKarada>();
        ashi = tr.Find("MatanAshi").gameObject;
        ashi_sc = ashi.GetComponent<MatanAshi>();
        se_mini_jump = Resources.Load<AudioClip>(SE_JUMP);
        // A new InputManager is made on each Start, so input state does not carry over from
        // another instance.
        iM = new InputManager();
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        an = GetComponent<Animator>();
        sp = GetComponent<SpriteRenderer>();
        se_miss = Resources.Load<AudioClip>(SE_MISS);
        enemy_sc = tr.Find("Matan_For_TreadingOn").GetComponent<Matan_For_TreadingOn>();

        sprite_mario_idle = Resources.Load<Sprite>(IMAGE_MARIO_IDLING);
        sprite_mario_brake = Resources.Load<Sprite>(IMAGE_MARIO_BRAKE);
        sprite_mario_miss = Resources.Load<Sprite>(IMAGE_MARIO_MISS);
        sprite_mario_clear = Resources.Load<Sprite>(IMAGE_MARIO_CLEAR);
        sprite_mario_jump = Resources.Load<Sprite>(IMAGE_MARIO_JUMP);
        sprite_mario_dash1 = Resources.Load<Sprite>(IMAGE_MARIO_DASH1);
        sprite_mario_dash2 = Resources.Load<Sprite>(IMAGE_MARIO_DASH2);
        sprite_mario_dash3 = Resources.Load<Sprite>(IMAGE_MARIO_DASH3);
        sprite_matan_idle = Resources.Load<Sprite>(IMAGE_MATAN_IDLING);
        sprite_matan_brake = Resources.Load<Sprite>(IMAGE_MATAN_BRAKE);
        sprite_matan_miss = Resources.Load<Sprite>(IMAGE_MATAN_MISS);
        sprite_matan_clear = Resources.Load<Sprite>(IMAGE_MATAN_CLEAR);
        sprite_matan_jump = Resources.Load<Sprite>(IMAGE_MATAN_JUMP);
        sprite_matan_dash1 = Resources.Load<Sprite>(IMAGE_MATAN_DASH1);
        sprite_matan_dash2 = Resources.Load<Sprite>(IMAGE_MATAN_DASH2);
        sprite_matan_dash3 = Resources.Load<Sprite>(IMAGE_MATAN_DASH3);
        sprite_spam_idle = Resources.Load<Sprite>(IMAGE_SPAM_IDLE);
        sprite_spam_clear = Resources.Load<Sprite>(IMAGE_SPAM_CLEAR);
        sprite_spam_jump = Resources.Load<Sprite>(IMAGE_SPAM_JUMP);
        sprite_spam_dash1 = Resources.Load<Sprite>(IMAGE_SPAM_DASH1);
        sprite_spam_dash2 = Resources.Load<Sprite>(IMAGE_SPAM_DASH2);
        sprite_spam_dash3 = Resources.Load<Sprite>(IMAGE_SPAM_DASH3);
        sprite_spam_shitDown = Resources.Load<Sprite>(IMAGE_SPAM_SHITDOWN);
        sprite_spam_throw = Resources.Load<Sprite>(IMAGE_SPAM_THROW);
        sprite_spam_brake = Resources.Load<Sprite>(IMAGE_SPAM_BRAKE);
        sprite_revolution = Resources.Load<Sprite>(IMAGE_POWERUP);

        SPAM_MOUTH_POSITION_OFFSET = new Vector2(0.372f, -0.338f); //回転するの考えると左上の場合は0.372, -338

        se_damage = Resources.Load<AudioClip>("Sounds/SEs/damage");
        se_nice = Resources.Load<AudioClip>("Sounds/SEs/coin");
        se_1up = Resources.Load<AudioClip>("Sounds/SEs/1up");
        se_kora_kick = Resources.Load<AudioClip>("Sounds/SEs/koura_kill");
        // Three colours cycled by Drop. Index 0 is opaque white, which is also the colour restored
        // when the effect ends.
        DROP_COLORS = new Color32[] { new Color32((byte)255, (byte)255, (byte)255, (byte)255), new Color32((byte)255, (byte)157, (byte)0, (byte)255), new Color32((byte)23, (byte)255, (byte)0, (byte)255) };
        se_power_up = Resources.Load<AudioClip>("Sounds/SEs/power_up");
        se_throw = Resources.Load<AudioClip>("Sounds/SEs/throw");

        // Registers with gameManager, and pX and pY are seeded so that calls arriving before the
        // first FixedUpdate already see the spawn position.
        gameManager.RegistMovingObject(this.gameObject);
        pX = tr.position.x;
        pY = tr.position.y;
    }

    // Update is called once per frame
    void Update() {
        // Input is polled once per rendered frame here and cleared once per physics step at the
        // end of FixedUpdate. FixedUpdate can run zero or several times per frame.
        iM.CheckPerUpdate();
    }

    private void FixedUpdate() {
        UnityEngine.Debug.Log("@@@matan#fixedupdate");

        // The guards below run in priority order, and each one that returns skips all later
        // handling for this step.
        if(isNonPlayable) {
            return;
        }
        // After a fall miss the body is pinned at zero velocity every step and nothing else runs.
        if(isFallMiss) {
            rb.velocity = Vector2.zero;
            return;
        }

        if(isMissing) {
            MissAnimation();
            return;
        }

        if(isPausing) {
            return;
        }

        // Velocity is zeroed on every step of the power-up or damage sequence, so nothing moves
        // the body until FinishPowerUpAnimation puts vCash back.
        if(isPowerUp || isDamaging) {
            rb.velocity = Vector3.zero;
            PowerUpAnimation();
            return;
        }

        // The Finished branch does not return, so the step that restores vCash carries straight on
        // into normal movement. The clear branch returns, but it still resets the child scripts'
        // flags while the scripted sequence runs.
        if(isPowerUpFinished || isDamagingFinished) {
            FinishPowerUpAnimation();
        } else if(isClear) {
            ClearAnimation();
            karada_sc.ResetFlagsPerFixedUpdate();
            ashi_sc.ResetFlagsPerFixedUpdate();
            enemy_sc.ResetFlagsPerFixedUpdate();
            return;
        }

        if(isDrop) {
            Drop();
        }

        if(isThroughing) {
            Throughing();
        }

        // Contacts are merged before any movement so this step's MoveY sees the ground state
        // reported since the last step. pX and pY are then sampled before any velocity changes.
        CombineCollisionInformation();
        pX = rb.position.x;
        pY = rb.position.y;
        ForAnimationPerFixedUpdate();
        Animation();
        CheckInputForAnimation();


        // X is handled before Y because Jump's dash-jump test compares the speed that
        // MoveX_Without_Walk has just clamped to exactly DASH_SPEED.
        MoveX_Without_Walk();
        MoveY();
        // Per-step flags are cleared last, after every reader has seen them. The child flags are
        // cleared too, so the next step only sees contacts reported after this point.
        iM.ResetPerFixedUpdate();
        ResetFlagsPerFixedUpdate();
        karada_sc.ResetFlagsPerFixedUpdate();
        ashi_sc.ResetFlagsPerFixedUpdate();
        enemy_sc.ResetFlagsPerFixedUpdate();
    }

    /// <summary>
    /// Clears the two flags that hold only for a single physics step: a head hit and a Walk
    /// deceleration call.
    /// </summary>
    public void ResetFlagsPerFixedUpdate() {
        isPunching = false;
        decelerationCalled = false;
    }

    /// <summary>
    /// Moves only the transform; pX and pY catch up on the next full FixedUpdate.
    /// </summary>
    public void Initialize(float x, float y) {
        GetComponent<Transform>().position = new Vector3(x, y);
    }

    public void Initialize(float x, float y, bool isNonPlayable) {
        GetComponent<Transform>().position = new Vector3(x, y);
        this.isNonPlayable = isNonPlayable;
    }

    /// <summary>
    /// Horizontal step with separate walk and dash. B pressed or held selects Dash; otherwise Walk
    /// eases an over-speed back to walking speed. Releasing B or both arrows ends a brake.
    /// FixedUpdate calls MoveX_Without_Walk instead.
    /// </summary>
    public void MoveX() {
        if(isShitDowning && !isFlyng) {
            MoveX_ShitDown();
        }
        if(isBraking) {
            if((!iM.IsLeftArrow() && !iM.IsRightArrow()) || iM.b_up) {
                UnityEngine.Debug.Log("MoveX#ブレーキ終了");
                isBraking = false;
                an.SetBool("IsBraking", false);
            }
        }
        if(iM.left || iM.right) {
            if(!isShitDowning || (isShitDowning && isFlyng)) {
                if(CheckBForDeceleration().Equals("DOWN") ||
                    CheckBForDeceleration().Equals("KEEP")) {
                    UnityEngine.Debug.Log("matan#MoveX:Dash");
                    Dash();
                }
                else {
                    UnityEngine.Debug.Log("matan#MoveX:Walk");
                    Walk();
                }
            }
        }
        else {
            if(rb.velocity.x != 0) {
                if(!isShitDowning || (isShitDowning && isFlyng)) {
                    UnityEngine.Debug.Log("matan#moveX:stop");
                    Stop();
                }
            }
        }
        // decelerationCalled was cleared at the end of the previous step. If Walk did not set it
        // again during this one, the over-speed case is over and the pending delay is dropped.
        if(isDecelerating && !decelerationCalled) {
            UnityEngine.Debug.Log("matan#moveX:Walk遅延途中終了");
            isDecelerating = false;
            deceleration_count = 0;
        }
        vX = rb.velocity.x;
    }

    /// <summary>
    /// Variant called by FixedUpdate. Any held arrow dashes, so B does not change horizontal speed.
    /// Without arrows, Stop_Without_Walk slows down to zero instead of snapping to zero at walking
    /// speed.
    /// </summary>
    public void MoveX_Without_Walk() {
        // Crouching on the ground only slides under friction, because the arrow and stop branches
        // below skip a grounded crouch.
        if(isShitDowning && !isFlyng) {
            MoveX_ShitDown();
        }
        if(isBraking) {
            if((!iM.IsLeftArrow() && !iM.IsRightArrow())) {
                UnityEngine.Debug.Log("MoveX#ブレーキ終了");
                isBraking = false;
                an.SetBool("IsBraking", false);
            }
        }
        if(iM.left || iM.right) {
            if(!isShitDowning || (isShitDowning && isFlyng)) {
                Dash();
            }
        }
        else {
            if(rb.velocity.x != 0) {
                if(!isShitDowning || (isShitDowning && isFlyng)) {
                    UnityEngine.Debug.Log("matan#moveX:stop");
                    Stop_Without_Walk();
                }
            }
        }
        if(isDecelerating && !decelerationCalled) {
            UnityEngine.Debug.Log("matan#moveX:Walk遅延途中終了");
            isDecelerating = false;
            deceleration_count = 0;
        }
        vX = rb.velocity.x;
    }


    /// <summary>
    /// dir carries the signed acceleration, ±DASH_A. When both arrows are flagged, left wins.
    /// </summary>
    public void Dash() {
        float dir = 0;
        if(iM.left) {
            dir = -DASH_A;
        }
        else {
            dir = DASH_A;
        }

        // && binds tighter than ||. The step brakes when moving faster than BRAKE_SPEED against
        // the held arrow, or whenever a brake is already running. Example: vx = -8 with right held
        // gives dir*vx = -160 < 0 and 8 > 5, so Brake(+1) is called.
        if(BRAKE_SPEED < Mathf.Abs(rb.velocity.x) && dir * rb.velocity.x < 0 || isBraking) {
            UnityEngine.Debug.Log("MoveX:Dash#ブレーキ");
            Brake(dir / Mathf.Abs(dir));
        }
        else {
            UnityEngine.Debug.Log("MoveX:Dash#ダッシュ");
            // 1000 is a sentinel. At or above DASH_SPEED it stays 1000 and the clamp below snaps
            // it to ±DASH_SPEED in the held direction. Example with a 0.02 s step: vx = 5 with
            // right held gives 5 + 20*0.02 = 5.4, while vx = 9.9 gives 10.3, clamped to 10.
            float nextVX = 1000;
            if(Mathf.Abs(rb.velocity.x) < DASH_SPEED) {
                nextVX = rb.velocity.x + dir * Time.deltaTime;
            }
            if(DASH_SPEED <= Mathf.Abs(nextVX)) {
                nextVX = (dir / Mathf.Abs(dir)) * DASH_SPEED;
            }
            rb.velocity = new Vector3(nextVX, rb.velocity.y, 0);
        }
    }

    /// <summary>
    /// dir is the sign of the held arrow. The deceleration points along dir, so a velocity that
    /// opposes dir is pulled toward zero.
    /// </summary>
    public void Brake(float dir) {
        UnityEngine.Debug.Log("MoveX:Brake");
        UnityEngine.Debug.Log("MoveX:Brake#【前】rb.velocity.x=" + rb.velocity.x);
        if(!isBraking) {
            UnityEngine.Debug.Log("MoveX:Brake#開始");
            isBraking = true;
            an.SetBool("IsBraking", true);
            brake_v0 = rb.velocity.x;
        }
        // BRAKE_A is negative, so -dir*BRAKE_A works out to dir*37. Example: right held (dir 1),
        // vx = -8, airborne, 0.02 s step: -8 + 50*0.02 = -7.
        float nextBrakeA = -dir * BRAKE_A;
        if(isFlyng) {
            nextBrakeA = -dir * BRAKE_A_FLYNG;
        }
        float nextVX = rb.velocity.x + nextBrakeA * Time.deltaTime;

        UnityEngine.Debug.Log("MoveX:Brake#【中】nextVX=" + nextVX);
        // Once the speed reaches zero or crosses into the held direction, the brake ends at
        // exactly 0, so the next Dash accelerates from rest.
        if(0 <= nextVX * dir) {
            UnityEngine.Debug.Log("MoveX:Brake#終了");
            nextVX = 0;
            isBraking = false;
            an.SetBool("IsBraking", false);
        }
        rb.velocity = new Vector2(nextVX, rb.velocity.y);
    }

    /// <summary>
    /// The current speed decides the case. Input against the motion zeroes the speed at once. Above
    /// walking speed, speed decays at WALK_A, optionally after a delay. Below it, speed grows at
    /// WALK_A up to the cap. With no arrow held, dir stays 0 and the speed is left as it is.
    /// </summary>
    public void Walk() {
        float dir = 0;
        if(iM.left) {
            dir = -1;
        }
        else if(iM.right) {
            dir = 1;
        }
        float nextVX = 1000;

        UnityEngine.Debug.Log("MoveX:Walk#【前】rb.velocity.x=" + rb.velocity.x);
        if(rb.velocity.x * dir < 0) {
            nextVX = 0;
        }
        else if(WALK_SPEED < Mathf.Abs(rb.velocity.x)) {
            decelerationCalled = true;
            UnityEngine.Debug.Log("Matan#Walk:減速:iM.up=" + iM.b_up + ", CheckBForDeceleration=" + CheckBForDeceleration());
            // The delay is armed only on a step where B is released. While it is armed, calls 1 to
            // 6 keep the speed, and call 7 disarms it and starts slowing.
            if(!isDecelerating && CheckBForDeceleration().Equals("UP")) {
                UnityEngine.Debug.Log("Matan#Walk:減速_遅延初回");
                isDecelerating = true;
            }

            if(isDecelerating) {
                deceleration_count += 1;
                if(deceleration_count < DECELERATE_DELEY_COUNT) {
                    UnityEngine.Debug.Log("Matan#Walk:遅延中");
                    // Writes the same velocity back, so the speed is unchanged for this step.
                    rb.velocity = new Vector3(rb.velocity.x, rb.velocity.y, 0);
                    return;
                }
                else {
                    UnityEngine.Debug.Log("Matan#Walk:遅延終了");
                    isDecelerating = false;
                    deceleration_count = 0;
                }
            }

            UnityEngine.Debug.Log("Matan#Walk:通常減速処理");
            // Example, 0.02 s step: vx = 10 to the right gives 10 - 16*0.02 = 9.68. Once a result
            // falls below 6 it is set to exactly 6 in the walking direction.
            nextVX = rb.velocity.x + (-dir) * WALK_A * Time.deltaTime;
            if(Mathf.Abs(nextVX) < WALK_SPEED) {
                nextVX = WALK_SPEED * dir;
            }
        }
        else if(Mathf.Abs(rb.velocity.x) < WALK_SPEED) {
            nextVX = rb.velocity.x + dir * WALK_A * Time.deltaTime;
            if(WALK_SPEED < Mathf.Abs(nextVX)) {
                nextVX = dir * WALK_SPEED;
            }
        }
        else {
            nextVX = rb.velocity.x;
        }

        UnityEngine.Debug.Log("MoveX:Walk#【後】nextVX=" + nextVX);
        rb.velocity = new Vector3(nextVX, rb.velocity.y, 0);
    }


    /// <summary>
    /// Up to walking speed the body stops dead. Above it the speed decays at 25/s² and is zeroed
    /// when it reaches walking speed. Example: vx = 10 with a 0.02 s step goes 9.5, 9, …, 6, which
    /// becomes 0 on the eighth step.
    /// </summary>
    public void Stop() {
        float nextVX = 0;
        if(Mathf.Abs(rb.velocity.x) <= WALK_SPEED) {
            nextVX = 0;
        }
        else {
            nextVX = rb.velocity.x + (rb.velocity.x / Mathf.Abs(rb.velocity.x)) * STOP_A * Time.deltaTime;
            if(Mathf.Abs(nextVX) <= WALK_SPEED) {
                nextVX = 0;
            }
        }
        rb.velocity = new Vector3(nextVX, rb.velocity.y, 0);
    }

    public void Stop_Without_Walk() {
        // Callers only reach here with a non-zero vx, so the sign division is defined. Example: vx
        // = 0.3 gives 0.3 - 0.5 = -0.2, and the sign change makes it 0.
        float nextVX = rb.velocity.x + (rb.velocity.x / Mathf.Abs(rb.velocity.x)) * STOP_A * Time.deltaTime;
        //移動成分判定。正負が変わった(=0を跨いだ)場合は0
        if(nextVX * rb.velocity.x <= 0) {
            nextVX = 0;
        }
        rb.velocity = new Vector3(nextVX, rb.velocity.y, 0);
    }

    /// <summary>
    /// On the ground the slide loses 18.5/s² and stops at zero. When airborne or at zero speed the
    /// result is 0, though FixedUpdate only calls this while grounded.
    /// </summary>
    public void MoveX_ShitDown() {
        float nextVX = 0;
        // The direction is used only in the branch where vx is non-zero.
        float rbVX_dir = rb.velocity.x / Mathf.Abs(rb.velocity.x);
        if(!isFlyng && rb.velocity.x != 0) {
            nextVX = rb.velocity.x + rbVX_dir * FRICTION * Time.deltaTime;
            if(nextVX * rb.velocity.x <= 0) {
                nextVX = 0;
            }
        }

        rb.velocity = new Vector2(nextVX, rb.velocity.y);
    }

    /// <summary>
    /// Airborne and not rising goes to FreeFall. A rise in progress with space held or released, a
    /// press on the ground, or a pending stomp goes to Jump. Otherwise a landing is detected when
    /// last step's vY was negative and the current velocity is not.
    /// </summary>
    public void MoveY() {
        UnityEngine.Debug.Log("matan#moveY:isFlyng=" + isFlyng);

        if(isFlyng && !isJumping) {
            FreeFall();
        }
        else if((isJumping && (iM.space_keep || iM.space_up)) ||
            (!isFlyng && iM.space_down) ||
            isTreadingOnEnemy_Jump) {

            Jump();

        }
        else {
            if(!isFlyng && vY < 0 && 0 <= rb.velocity.y) {
                Grounding();
            }
        }
        // Stored for next step's landing test and for the apex test in FreeFallFlyng.
        vY = rb.velocity.y;
    }

    /// <summary>
    /// Handles take-off, the held rise, the stomp bounce and every way a rise ends. It shares
    /// isJumping, jump_time and treading_on_enemy_count with MoveY, PunchBlock and TreadingOnEnemy.
    /// </summary>
    public void Jump() {
        string jump_code = "none";
        // Turns the three space flags into one event. When press and release are both flagged in
        // the same step, a rise in progress reads this as a release and anything else reads it as
        // a press.
        if((isJumping && iM.space_up && iM.space_down) ||
            (!iM.space_down && iM.space_up)) {
            jump_code = "up";
        }
        else if((!isJumping && iM.space_up && iM.space_down) ||
            (iM.space_down && !iM.space_up)) {
            jump_code = "down";
        }
        else if(!iM.space_down && iM.space_keep && !iM.space_up) {
            jump_code = "keep";
        }

        //ジャンプ開始
        //トランポリンとかでも「!isFlyng && jump_code.Equals("down")」だと、接地面がズレ続けて(y方向に何度も移動)浮遊扱いになり、ジャンプちゃんとしない現象が起こる。
        if((!isFlyng && !isJumping && jump_code.Equals("down")) ||
            (isTreadingOnEnemy_Jump && treading_on_enemy_count == 0)) {

            isJumping = true;
            an.SetBool("IsJumping", true);
            an.SetBool("IsFlyng", true);

            // Exact equality works because Dash clamps the speed to exactly DASH_SPEED.
            if(Mathf.Abs(rb.velocity.x) == DASH_SPEED
                && !isTreadingOnEnemy_Jump) {
                UnityEngine.Debug.Log("matan#jump:ダッシュジャンプ開始");
                rb.velocity = new Vector2(rb.velocity.x, DASH_JUMP_V0);
                aS.Stop();
                aS.PlayOneShot(se_mini_jump);
            }
            else if(!isTreadingOnEnemy_Jump) {
                UnityEngine.Debug.Log("matan#jump:通常ジャンプ開始");
                rb.velocity = new Vector2(rb.velocity.x, JUMP_V0);
                aS.Stop();
                aS.PlayOneShot(se_mini_jump);
            }
            //ジャンプ開始(敵を踏みつけてジャンプ待機開始)→space長押しに対応させるため、enemycount=1だけど待機ループに入る
            else if(isTreadingOnEnemy_Jump) {
                // The bounce speed is set here, but the count makes later steps run the stomp wait
                // branch instead of a normal held rise. The dash variant takes vX, last step's
                // sampled speed.
                treading_on_enemy_count++;
                if(Mathf.Abs(rb.velocity.x) == DASH_SPEED) {
                    UnityEngine.Debug.Log("matan#jump:踏みつけジャンプ待機開始(ダッシュ)");
                    rb.velocity = new Vector2(vX, DASH_JUMP_V0);
                }
                else {
                    UnityEngine.Debug.Log("matan#jump:踏みつけジャンプ待機開始(通常)");
                    rb.velocity = new Vector2(rb.velocity.x, TREADING_ON_ENEMY_VY0);
                }
            }
        }
        //ジャンプを途中で止める
        //↑の条件と合わせて、enemycount ><= TREADING_ON_ENEMY_JUMP_COUNTの場合、
        //isJumping→isTossing→FreeFallの条件に入り、踏みつけジャンプになる
        else {
            if(isJumping && !jump_code.Equals("up") && isFlyng
                || (isTreadingOnEnemy_Jump && treading_on_enemy_count < TREADING_ON_ENEMY_JUMP_COUNT)
                ) {

                // Normal held rise. JUMP_G is far weaker than G, so holding space stretches the
                // jump. After MAX_JUMP_SECOND, isJumping turns false and the next MoveY goes to
                // FreeFall, which also clears the animator's IsJumping once the body falls.
                if(!isTreadingOnEnemy_Jump) {
                    jump_time += Time.deltaTime;
                    if(jump_time < MAX_JUMP_SECOND) {
                        UnityEngine.Debug.Log("matan#jump:通常長押し");
                        float nextVY = rb.velocity.y + JUMP_G * Time.deltaTime;
                        rb.velocity = new Vector2(rb.velocity.x, nextVY);
                        return;
                    }
                    else {
                        UnityEngine.Debug.Log("Matan#Jump:通常長押し→時間経過により完遂");
                        isJumping = false;
                        jump_time = 0;
                        isFreeFallingAfterJumping = true;
                    }
                }
                else {
                    // Stomp window trace. Step 1 sets the count to 1. Step 2 raises it to 2 and
                    // either waits under JUMP_G or, if space is pressed or held, becomes a normal
                    // held rise. Step 3 raises it to 3 and ends the window, so falling begins.
                    treading_on_enemy_count++;

                    if(treading_on_enemy_count < TREADING_ON_ENEMY_JUMP_COUNT
                        && !jump_code.Equals("down")
                        && !jump_code.Equals("keep")) {

                        UnityEngine.Debug.Log("matan#jump:踏みつけ待機中");
                        float nextVY = rb.velocity.y + JUMP_G * Time.deltaTime;
                        rb.velocity = new Vector2(rb.velocity.x, nextVY);
                        return;
                    }
                    else if(treading_on_enemy_count < TREADING_ON_ENEMY_JUMP_COUNT) {
                        if(jump_code.Equals("down") || jump_code.Equals("keep")) {
                            UnityEngine.Debug.Log("matan#jump:踏みつけ待機中スペース入力によりジャンプに処理が移る");
                            isTreadingOnEnemy_Jump = false;
                            treading_on_enemy_count = 0;
                            jump_time += Time.deltaTime;
                            float nextVY = rb.velocity.y + JUMP_G * Time.deltaTime;
                            rb.velocity = new Vector2(rb.velocity.x, nextVY);
                            return;
                        }
                    }

                    UnityEngine.Debug.Log("matan#jump:踏みつけ待機中→完遂、自由落下に移行");
                    isJumping = false;
                    isFreeFallingAfterJumping = true;
                    treading_on_enemy_count = 0;
                    isTreadingOnEnemy_Jump = false;
                }
            }
            //カスタムupキーイベントによるジャンプ中止
            else if(isJumping && iM.space_up) {
                // The release keeps the current upward speed, and FreeFall then slows it with G.
                UnityEngine.Debug.Log("Matan#Jump:upによるジャンプ終了");
                isJumping = false;
                jump_time = 0;
                isFreeFallingAfterJumping = true;
                an.SetBool("IsJumping", false);
                treading_on_enemy_count = 0;
                isTreadingOnEnemy_Jump = false;
                UnityEngine.Debug.Log("MoveY;Jump#rb.velocity.y=" + rb.velocity.y);
            }
            else if(!isFlyng && isJumping) {
                // Landing while still rising ends the jump, zeroes vertical speed and cancels any
                // pending stomp.
                UnityEngine.Debug.Log("Matan#Jump:接地によるジャンプ終了");
                isJumping = false;
                an.SetBool("IsJumping", false);
                an.SetBool("IsFlyng", false);
                jump_time = 0;
                rb.velocity = new Vector2(rb.velocity.x, 0);

                //自由落下(接地)と踏みつけジャンプ準備のキャンセル
                isTreadingOnEnemy_Jump = false;
                treading_on_enemy_count = 0;
            }
        }
    }

    /// <summary>
    /// 自由落下
    /// </summary>
    public void FreeFall() {
        // Gravity G with a terminal speed of FREE_FALL_SPEED. Example with a 0.02 s step from
        // rest: -2, -4, … and from the seventh step the speed is capped at -13.5.
        UnityEngine.Debug.Log("matan#freefall");
        float nextVY = rb.velocity.y + G * Time.deltaTime;

        //ジャンプ直後の空中で離したら、自由落下開始処理
        if(isFreeFallingAfterJumping && iM.space_up) {
            isFreeFallingAfterJumping = false;
        }

        //動きとアニメの齟齬があった。意図しては落下アニメなのに、、という現象があった。ジャンプ頂点では、速度が0になってから、負になるため、isTossingの解消がうまくいってなかった。頂点に＋＝を追加
        if(nextVY < 0) {
            an.SetBool("IsJumping", false);
        }

        if(nextVY < -FREE_FALL_SPEED) {
            nextVY = -FREE_FALL_SPEED;
        }

        rb.velocity = new Vector2(rb.velocity.x, nextVY);
        UnityEngine.Debug.Log("MoveY#FreeFall:(rb.velocity.y)=(" + rb.velocity.y + ")");
    }

    /// <summary>
    /// 自由落下→ふんわり落下できる関数
    /// </summary>
    public float FreeFallFlyng(float nextVY) {
        //同フレーム中に自由落下中だったプレイヤーが何かブロックやにコンコンしていたらふんわり落下を飛ばす。
        //必ず条件は満たさなければならないからANDで記述
        float resultVY = nextVY;
        // The hover starts at the apex (rising last step, falling now, and not from a head hit) or
        // at exactly zero speed, if space is pressed or held. While space stays down it returns 0
        // for up to FREE_FALL_FLYNG_TIME. Without space the flag stays set but the input speed is
        // returned unchanged.
        if((0 < vY && nextVY < 0 && !isPunching) || nextVY == 0) {
            if(iM.space_down || iM.space_keep) {
                UnityEngine.Debug.Log("MoveY:FreeFall#空中浮遊開始");
                isFreeFallFlyng = true;
            }
        }

        if(isFreeFallFlyng) {
            if(iM.space_down || iM.space_keep) {
                free_fall_flyng_time += Time.deltaTime;
                if(free_fall_flyng_time < FREE_FALL_FLYNG_TIME) {
                    UnityEngine.Debug.Log("MoveY:FreeFall#空中浮遊中");
                    resultVY = 0;
                }
                else {
                    UnityEngine.Debug.Log("MoveY:FreeFall#空中浮遊正常終了");
                    isFreeFallFlyng = false;
                    free_fall_flyng_time = 0;
                }
            }
        }
        return resultVY;
    }

    /// <summary>
    /// Clears the hover and after-jump state and the airborne animator flags on landing.
    /// </summary>
    public void Grounding() {
        UnityEngine.Debug.Log("matan#grounding");
        isFreeFallFlyng = false;
        free_fall_flyng_time = 0;
        isFreeFallingAfterJumping = false;
        an.SetBool("IsJumping", false);
        an.SetBool("IsFlyng", false);
    }

    /// <summary>
    /// While a stomp is pending the feet sensor is ignored and the body counts as grounded, which
    /// keeps MoveY routing to Jump.
    /// </summary>
    public void CombineCollisionInformation() {
        if(!isTreadingOnEnemy_Jump) {
            isFlyng = ashi_sc.IsFlyng();
        } else {
            isFlyng = false;
        }
        an.SetBool("IsFlyng", isFlyng);

        // Copied from the karada_sc child each step.
        isTripingOverGround = karada_sc.isTripingOverGround;
    }

    /// <summary>
    /// Snaps y to the floor of the current y plus the mode's offset, zeroes vertical speed, and
    /// moves x one step of vX on from pX. Example in MATAN at y = 2.7: 2 + 0.485001 = 2.485001.
    /// </summary>
    public void TripingOverGround() {
        //めり込んだ状態だと、引っかかる原因にもなるため、めり込み対処も行う
        UnityEngine.Debug.Log("Matan#TripingOverGround");
        float next_py = 0;
        if(mode.Equals("MATAN")) {
            next_py = Mathf.Floor(rb.position.y) + TRIPING_OVER_GROUND_OFFSET_MATAN;
        }
        else if(mode.Equals("MARIO")) {
            next_py = Mathf.Floor(rb.position.y) + TRIPING_OVER_GROUND_OFFSET_MARIO;
        }
        else {
            next_py = Mathf.Floor(rb.position.y) + TRIPING_OVER_GROUND_OFFSET_SPAM;
        }

        rb.velocity = new Vector3(vX, 0, 0);
        //フレームカクカクの場合、毎フレームtr.positionとrb.positionのやり取りは大きなバグの元になる。
        tr.position = new Vector3(pX + vX * Time.deltaTime, next_py, 0);
    }

    public void PunchBlock(string code, GameObject block) {
        UnityEngine.Debug.Log("matan#PunchBlock");
        Vector2 block_size = block.GetComponent<SpriteRenderer>().bounds.size;
        // code selects the case; a code other than the three constants does nothing.
        switch(code) {
            //パンチ
            case PUNCH:
                UnityEngine.Debug.Log("matan#PunchBlock:パンチ");
                if(isJumping) {
                    isJumping = false;
                    an.SetBool("IsJumping", false);
                    jump_time = 0;
                }
                // Ending the rise on a hit lets FreeFall take over from the next step; isPunching
                // also blocks the apex hover in FreeFallFlyng for this step.
                isPunching = true;
                //下端座標をブロック上面にする。karada部分(足場の上のもの)だけ突き抜けもして立体になると、足場の上のものの足場より下の部分だけ突き抜けが解消される
                float next_py = 0;
                switch(mode) {
                    case MODE_MARIO:
                        // Puts the top of the body just under the block: the block's bottom, minus
                        // the height above the pivot (GetHeight less the mode's height under
                        // centre), minus PUNCH_OFFSET.
                        next_py = block.GetComponent<Transform>().position.y - (block_size.y / 2) - (karada_sc.GetHeight() - 0.5f) - PUNCH_OFFSET;
                        break;
                    case MODE_MATAN:
                    case MODE_SPAM:
                        next_py = block.GetComponent<Transform>().position.y - (block_size.y / 2) - (karada_sc.GetHeight() - 1) - PUNCH_OFFSET;
                        break;
                }
                rb.position = new Vector2(rb.position.x, next_py);
                // Sends the body back down at 0.4 of last step's vertical speed.
                float nextVY = PUNCH_FRICTION * vY;
                rb.velocity = new Vector2(vX, nextVY);
                break;
            //「斜め抜け」と「たたいたブロックが壁だった」の区別
            case NOT_PUNCH:
                // Corner slip: the side is chosen by whether the body's x is left or right of the
                // block's centre.
                Transform block_tr = block.GetComponent<Transform>();
                float block_left_edge = block_tr.position.x - (block_size.x / 2);
                float block_right_edge = block_tr.position.x + (block_size.x / 2);
                float block_under_edge = block_tr.position.y - (block_size.y / 2);
                float karada_bottom = rb.position.y;
                float next_px = 0;
                UnityEngine.Debug.Log("matan#PunchBlock:斜め抜け【前】:vX=" + vX + ", vY=" + vY + ", pX=" + pX + ", pY=" + pY + ", rb.velocity.x=" + rb.velocity.x
                    + ", rb.position.x=" + rb.position.x + ", rb.position.y=" + rb.position.y + ", block_x=" + block_tr.position.x + ", block_width=" + block.GetComponent<SpriteRenderer>().bounds.size.x);
                //できそうな斜め抜け
                if(rb.position.x < block_tr.position.x) {
                    // On the left side, probes one unit left of the block's bottom-left corner and
                    // one unit below it. gameManager.SearchObject returning null counts as empty.
                    GameObject blockBeside = gameManager.SearchObject(block_left_edge - 1, block_under_edge);
                    GameObject blockBelow = gameManager.SearchObject(block_left_edge, block_under_edge - 1);
                    if(blockBeside == null && blockBelow == null) {
                        // Both probes empty: shift sideways clear of the block by half the width
                        // plus PUNCH_NANAME_OFFSET. Example: block at x = 5 with width 1 gives
                        // edge 4.5 and next_px = 4.5 - 0.35 - 0.03 = 4.12.
                        next_px = block_left_edge - (karada_width / 2) - PUNCH_NANAME_OFFSET;
                        UnityEngine.Debug.Log("matan:PunchBlock#斜め抜け左:nextPX=" + next_px);
                    }
                    else if(blockBeside != null) {
                        // Something beside the corner blocks the slip, so the hit is handled as a
                        // head hit and this call ends.
                        UnityEngine.Debug.Log("matan#PunchBlock:斜め抜け左:上に邪魔なブロックあるためただのパンチに変更:" + blockBeside);
                        PunchBlock(PUNCH, block);
                        return;
                    }
                    else {
                        UnityEngine.Debug.Log("Matan#PunchBlock:斜め抜け左:たたいたブロックは壁だったのでパンチはなかったことにします:" + blockBeside);
                        // Only the probe below found something, so the block is treated as part of
                        // a wall. The body is pushed out sideways, y moves on by one step of vY,
                        // and both speeds are kept.
                        rb.position = new Vector2(block_left_edge - (karada_width / 2) - PUNCH_NANAME_OFFSET, karada_bottom + vY * Time.deltaTime);
                        rb.velocity = new Vector2(vX, vY);
                        return;
                    }
                }
                else
                {
                    // On the right side the beside probe is at the block's bottom-right corner,
                    // and the below probe uses the left edge as on the left side.
                    GameObject blockBeside = gameManager.SearchObject(block_right_edge, block_under_edge);
                    GameObject blockBelow = gameManager.SearchObject(block_left_edge, block_under_edge - 1);
                    if (blockBeside == null && blockBelow == null) {
                        next_px = block_right_edge + (karada_width / 2) + PUNCH_NANAME_OFFSET;
                        UnityEngine.Debug.Log("matan#PunchBlock:斜め抜け右:nextPX=" + next_px);
                    }
                    else if (blockBeside != null)
                    {
                        UnityEngine.Debug.Log("matan#PunchBlock:斜め抜け右:上にブロックあるためパンチに変更:" + blockBeside);
                        PunchBlock(PUNCH, block);
                        return;
                    }
                    else
                    {
                        UnityEngine.Debug.Log("Matan#PunchBlock:斜め抜け右:たたいたブロックは壁だったのでパンチはなかったことにします:" + blockBeside);
                        rb.position = new Vector2(block_right_edge + (karada_width / 2) + PUNCH_NANAME_OFFSET, karada_bottom + vY * Time.deltaTime);
                        rb.velocity = new Vector2(vX, vY);
                        return;
                    }
                }
                // After a slip the body keeps last step's speeds and its current height, with only
                // x moved.
                rb.velocity = new Vector2(vX, vY);
                rb.position = new Vector2(next_px, karada_bottom);
                UnityEngine.Debug.Log("matan:PunchBlock#斜め抜け【後】:rb.velocity.x=" + rb.velocity.x + ", rb.velocity.y="
                    + rb.velocity.y + ", rb.position.x=" + rb.position.x + ", rb.position.y=" + rb.position.y);
                break;
            //斜め抜けからパンチに切り替え
            case CORRECT_PUNCH:
                // Same placement and bounce as PUNCH, for a slip that has to become a head hit.
                UnityEngine.Debug.Log("matan#punchBlock:斜め抜け→パンチ");
                if(isJumping) {
                    isJumping = false;
                    an.SetBool("IsJumping", false);
                    jump_time = 0;
                }
                isPunching = true;
                float correct_py = 0;
                switch(mode) {
                    case MODE_MARIO:
                        correct_py = block.GetComponent<Transform>().position.y - (block_size.y / 2) - (karada_sc.GetHeight() - 0.5f) - PUNCH_OFFSET;
                        break;
                    case MODE_MATAN:
                    case MODE_SPAM:
                        correct_py = block.GetComponent<Transform>().position.y - (block_size.y / 2) - (karada_sc.GetHeight() - 1) - PUNCH_OFFSET;
                        break;
                }
                rb.position = new Vector2(rb.position.x, correct_py);
                rb.velocity = new Vector2(vX, PUNCH_FRICTION * vY);
                break;
        }
    }


    /// <summary>
    /// Facing follows the velocity and is reversed while braking, because a brake moves against the
    /// held arrow. Speed_Rate is signed: vx = -5 gives -0.5.
    /// </summary>
    public void ForAnimationPerFixedUpdate() {
        if(rb.velocity.x != 0) {
            isMovingX = true;
            if(0 < rb.velocity.x) {
                if(isBraking) {
                    sp.flipX = true;
                }
                else {
                    sp.flipX = false;
                }
            }
            else {
                if(isBraking) {
                    sp.flipX = false;
                }
                else {
                    sp.flipX = true;
                }
            }
            an.SetBool("IsMovingX", true);
        }
        else {
            isMovingX = false;
            an.SetBool("IsMovingX", false);
        }
        an.SetFloat("Speed_Rate", rb.velocity.x / DASH_SPEED);

        // Maps animation_status to animation_code. AN_BRAKE is 0, so a status of 0 selects BRAKE.
        // A status matching no code leaves animation_code unchanged.
        if(animation_status == AN_IDLE) {
            animation_code = AN_CODE_IDLE;

        }
        else if(animation_status == AN_BRAKE) {
            animation_code = AN_CODE_BRAKE;
        }
        else if(animation_status == AN_CLEAR) {
            animation_code = AN_CODE_CLEAR;
        }
        else if(animation_status == AN_MISS) {
            animation_code = AN_CODE_MISS;
        }
        else if(animation_status == AN_JUMP) {
            animation_code = AN_CODE_JUMP;
        }
        else if(animation_status == AN_DASH1) {
            animation_code = AN_CODE_DASH1;
        }
        else if(animation_status == AN_DASH2) {
            animation_code = AN_CODE_DASH2;
        }
        else if(animation_status == AN_DASH3) {
            animation_code = AN_CODE_DASH3;
        }
        else if(animation_status == AN_SHITDOWN) {
            animation_code = AN_CODE_SHITDOWN;
        }
        else if(animation_status == AN_THROW) {
            animation_code = AN_CODE_THROW;
        }
    }

    /// <summary>
    /// Same mapping as in ForAnimationPerFixedUpdate followed by Animation(). The result depends
    /// only on animation_status and mode.
    /// </summary>
    public void Animation(bool isClear) {
        if(animation_status == AN_IDLE) {
            animation_code = AN_CODE_IDLE;

        }
        else if(animation_status == AN_BRAKE) {
            animation_code = AN_CODE_BRAKE;
        }
        else if(animation_status == AN_CLEAR) {
            animation_code = AN_CODE_CLEAR;
        }
        else if(animation_status == AN_MISS) {
            animation_code = AN_CODE_MISS;
        }
        else if(animation_status == AN_JUMP) {
            animation_code = AN_CODE_JUMP;
        }
        else if(animation_status == AN_DASH1) {
            animation_code = AN_CODE_DASH1;
        }
        else if(animation_status == AN_DASH2) {
            animation_code = AN_CODE_DASH2;
        }
        else if(animation_status == AN_DASH3) {
            animation_code = AN_CODE_DASH3;
        }
        else if(animation_status == AN_SHITDOWN) {
            animation_code = AN_CODE_SHITDOWN;
        }
        else if(animation_status == AN_THROW) {
            animation_code = AN_CODE_THROW;
        }
        Animation();

    }

    /// <summary>
    /// Looks up the sprite by mode, then by pose. Codes with no case in a mode (SHITDOWN and THROW
    /// for MARIO and MATAN, MISS for SPAM) leave the current sprite in place.
    /// </summary>
    public void Animation() {
        switch(mode) {
            case MODE_MARIO:
                switch(animation_code) {
                    case AN_CODE_IDLE:
                        sp.sprite = sprite_mario_idle;
                        break;
                    case AN_CODE_BRAKE:
                        sp.sprite = sprite_mario_brake;
                        break;
                    case AN_CODE_MISS:
                        sp.sprite = sprite_mario_miss;
                        break;
                    case AN_CODE_CLEAR:
                        sp.sprite = sprite_mario_clear;
                        break;
                    case AN_CODE_JUMP:
                        sp.sprite = sprite_mario_jump;
                        break;
                    case AN_CODE_DASH1:
                        sp.sprite = sprite_mario_dash1;
                        break;
                    case AN_CODE_DASH2:
                        sp.sprite = sprite_mario_dash2;
                        break;
                    case AN_CODE_DASH3:
                        sp.sprite = sprite_mario_dash3;
                        break;
                }
                break;
            case MODE_MATAN:
                switch(animation_code) {
                    case AN_CODE_IDLE:
                        sp.sprite = sprite_matan_idle;
                        break;
                    case AN_CODE_BRAKE:
                        sp.sprite = sprite_matan_brake;
                        break;
                    case AN_CODE_MISS:
                        sp.sprite = sprite_matan_miss;
                        break;
                    case AN_CODE_CLEAR:
                        sp.sprite = sprite_matan_clear;
                        break;
                    case AN_CODE_JUMP:
                        sp.sprite = sprite_matan_jump;
                        break;
                    case AN_CODE_DASH1:
                        sp.sprite = sprite_matan_dash1;
                        break;
                    case AN_CODE_DASH2:
                        sp.sprite = sprite_matan_dash2;
                        break;
                    case AN_CODE_DASH3:
                        sp.sprite = sprite_matan_dash3;
                        break;
                }
                break;
            case MODE_SPAM:
                switch(animation_code) {
                    case AN_CODE_IDLE:
                        sp.sprite = sprite_spam_idle;
                        break;
                    case AN_CODE_BRAKE:
                        sp.sprite = sprite_spam_brake;
                        break;
                    case AN_CODE_MISS:
                        UnityEngine.Debug.Log("Matan#Animation:スパムにミススプライトはありません");
                        break;
                    case AN_CODE_CLEAR:
                        sp.sprite = sprite_spam_clear;
                        break;
                    case AN_CODE_JUMP:
                        sp.sprite = sprite_spam_jump;
                        break;
                    case AN_CODE_DASH1:
                        sp.sprite = sprite_spam_dash1;
                        break;
                    case AN_CODE_DASH2:
                        sp.sprite = sprite_spam_dash2;
                        break;
                    case AN_CODE_DASH3:
                        sp.sprite = sprite_spam_dash3;
                        break;
                    case AN_CODE_SHITDOWN:
                        sp.sprite = sprite_spam_shitDown;
                        break;
                    case AN_CODE_THROW:
                        sp.sprite = sprite_spam_throw;
                        break;
                }
                break;
        }
        UnityEngine.Debug.Log("Matan#Animation:sprite.name=" + sp.sprite.name);
    }

    /// <summary>
    /// Only the two listed head object names get a top from their parent's script; any other name
    /// leaves enemy_top at 0. The body is set on top of the enemy, and the stomp flag makes the
    /// next MoveY run Jump. Example in MATAN with top 2: y = 2 + 1 + 0.1 = 3.1.
    /// </summary>
    public void TreadingOnEnemy(GameObject enemy) {
        UnityEngine.Debug.Log("@@@matan#treadingOnEnemy:enemy.name=" + enemy.name);

        float enemy_top = 0;
        switch(enemy.name) {
            case "NokonokoAtama":
                enemy_top = enemy.transform.parent.gameObject.GetComponent<Nokonoko>().GetTop();
                break;
            case "KuriboAtama":
                enemy_top = enemy.transform.parent.gameObject.GetComponent<Kuribo>().GetTop();
                break;
        }
        //敵のtopからマタンの足場までの距離が半マス分なので、karada_sc.GetHeightUnderCenterを足す
        float height_under_center = 0;
        switch(mode) {
            case MODE_MARIO:
                height_under_center = 0.5f;
                break;
            case MODE_MATAN:
            case MODE_SPAM:
                height_under_center = 1f;
                break;
        }

        // Only the transform is set; x is kept from the rigidbody.
        tr.position = new Vector3(rb.position.x, enemy_top + height_under_center + TREADING_ON_ENEMY_POSITION_Y_OFFSET, 0);
        isTreadingOnEnemy_Jump = true;
    }

    /// <summary>
    /// In MARIO mode this ends in a miss; other modes start the damage sequence, which
    /// FinishPowerUpAnimation ends by setting mode back to MARIO. First the transform is moved one
    /// step of vX on from pX, pY, and the velocity is saved in vCash.
    /// </summary>
    public void Damaged() {
        UnityEngine.Debug.Log("@@@Matan#Damaged:(pX, pY)=(" + pX + ", " + pY + ")");

        Vector2 vPosition = new Vector2(pX + vX * Time.deltaTime, pY);
        tr.position = vPosition;
        vCash = rb.velocity;
        rb.velocity = Vector3.zero;

        switch(mode) {
            case MODE_MARIO:
                //ミス
                this.gameObject.layer = LAYER_GHOST;
                foreach(Transform child_tr in tr) {
                    child_tr.gameObject.layer = LAYER_GHOST;
                }
                isMissing = true; //MissAnimationからisMissingを抜けさせる
                an.SetBool("IsMiss", true);
                sp.sprite = sprite_mario_miss;
                life--;
                aS.Stop();
                aS.PlayOneShot(se_miss);
                gameManager.NoticeMiss(true);
                break;
            case MODE_MATAN:
            case MODE_SPAM:
                //ダメージ
                foreach(Transform child_tr in tr) {
                    if(!child_tr.gameObject.name.Equals("Matan_For_TreadingOn")) {
                        child_tr.gameObject.layer = LAYER_DAMAGED_PLAYER;
                    }
                }
                isDamaging = true; //PowerUpAnimationからisDamagingを抜けさせる
                an.SetBool("IsDamaged", true);
                aS.Stop();
                aS.PlayOneShot(se_damage);
                an.SetFloat("PowerUpSpeed", POWERUP_ANIMATION_SPEED);
                // Marks the after-jump fall and drops the jump pose, since velocity was zeroed
                // above.
                isFreeFallingAfterJumping = true;
                an.SetBool("IsJumping", false);
                gameManager.NoticeDamaged(true);
                break;
        }
    }

    /// <summary>
    /// While waiting, the body keeps whatever velocity it had, which is zero after Damaged. After
    /// the delay it hops at MISS_JUMP_V0, and each later step adds MISS_G*dt with no horizontal
    /// speed until NoticeTouchBottomBorder destroys the object.
    /// </summary>
    public void MissAnimation() {
        UnityEngine.Debug.Log("@@@Matan#MissAnimation:");
        miss_time += Time.deltaTime;
        if(isMissStart) {
            if(miss_time < MISS_DELAY) {
                return;
            }
            isMissStart = false;
            miss_time = 0;
            rb.velocity = new Vector2(0, MISS_JUMP_V0);
            UnityEngine.Debug.Log("Matan#MissAnimation:開始)");
            return;
        }

        rb.velocity = new Vector2(0, rb.velocity.y + MISS_G * Time.deltaTime);
        UnityEngine.Debug.Log("Matan#MissAnimation:途中)");
    }

    /// <summary>
    /// Pausing saves the velocity in vCash and freezes the body, after which FixedUpdate returns
    /// early. Unpausing goes through Restart, which puts vCash back.
    /// </summary>
    public void Pause(bool isPause) {
        if(isPause) {
            vCash = rb.velocity;
            rb.velocity = Vector2.zero;
            isPausing = true;
        }
        else {
            Restart();
        }
    }

    /// <summary>
    /// ワープポールに当たった開始時
    /// </summary>
    public void PauseForWarp() {
        PauseForWarp(Vector2.zero);
    }

    /// <summary>
    /// Clears the sampled speeds and freezes the body without saving vCash, so RestartForWarp
    /// resumes from rest. Only pX takes the given position; pY and the transform stay as they are.
    /// </summary>
    public void PauseForWarp(Vector2 nextPosition) {
        vX = vY = 0;
        pX = nextPosition.x;
        rb.velocity = Vector2.zero;
        isPausing = true;
    }

    /// <summary>
    /// ワープが終わった時
    /// </summary>
    public void Restart() {
        Restart(true);
    }

    /// <summary>
    /// ワープ中一時停止系(Edit_To,Edit_Fromもどっち)
    /// </summary>
    public void Restart(bool isRestart) {
        // Restores the velocity from the last save into vCash.
        rb.velocity = vCash;
        isPausing = false;
    }

    public void RestartForWarp() {
        isPausing = false;
    }

    /// <summary>
    /// Hides the sprite with a transparent colour and sets isFallMiss. From then on FixedUpdate
    /// only zeroes the velocity each step.
    /// </summary>
    public void FallMiss() {
        //フリーフォール落下ミス
        life--;
        aS.Stop();
        aS.PlayOneShot(se_miss);
        gameManager.NoticeMiss(true);
        rb.velocity = Vector2.zero;
        sp.color = Color.clear;
        isFallMiss = true;
    }

    public void NoticeTouchBottomBorder() {
        UnityEngine.Debug.Log("Matan#NoticeTouchBottomBorder");
        // A miss hop reaching the bottom border removes the object. Any other touch there is a
        // fall miss, which costs a life.
        if(isMissing) {
            UnityEngine.Debug.Log("Matan#NoticeTouchBottomBorder:ミスアニメーション接触");
            Destroy(this.gameObject);
        }
        else {
            UnityEngine.Debug.Log("Matan#NoticeTouchBottomBorder:落下ミス");
            FallMiss();
        }
    }

    public GameObject GetPunchingBlock() {
        return karada_sc.punchingBlock;
    }

    /// <summary>
    /// Read by PowerUpAnimation to choose the sprite during a mode change. It is public and nothing
    /// in this class writes it.
    /// </summary>
    public int revolution_param = -1;

    public void PowerUp(string nextMode) {
        // Moves to pX, pY first, then returns if already in the requested mode. Otherwise the next
        // mode follows MARIO to MATAN to SPAM whatever nextMode holds, and SPAM stays SPAM.
        tr.position = new Vector2(pX, pY);
        if(mode.Equals(nextMode)) {
            return;
        }
        //スプライトの大きさが違うので、違う枠を作る。
        vCash = new Vector2(vX, vY);
        rb.velocity = Vector2.zero;
        isFreeFallingAfterJumping = true;
        an.SetBool("IsJumping", false);

        isPowerUp = true;
        an.SetBool("IsPowerUp", true);
        an.SetFloat("PowerUpSpeed", POWERUP_ANIMATION_SPEED);
        aS.Stop();
        aS.PlayOneShot(se_power_up);


        switch(mode) {
            case MODE_MARIO:
                mode = MODE_MATAN;
                // Raising by 0.5 keeps the bottom in place as GetBottom changes from y - 0.5 to y
                // - 1.
                tr.position += new Vector3(0, MARIO_MATAN_PY_OFFSET, 0);
                break;
            case MODE_MATAN:
                mode = MODE_SPAM;
                break;
        }
        gameManager.NoticePowerUp();
        // Each child receives the new mode through SendMessage("PowerUp", mode).
        foreach(Transform child_tr in tr) {
            child_tr.gameObject.SendMessage("PowerUp", mode);

        }
        return;
    }

    /// <summary>
    /// During a power-up in MATAN, REVOLUTION_MARIO shows the MARIO sprite, REVOLUTION_MINIMATAN
    /// the sprite_revolution sprite, and any other value MATAN. In SPAM, either constant shows
    /// MATAN and any other value SPAM. During damage, any value but REVOLUTION_MARIO shows MARIO,
    /// and REVOLUTION_MARIO shows the current mode.
    /// </summary>
    public void PowerUpAnimation() {
        UnityEngine.Debug.Log("Matan#PowerUpAnimation");
        if(isPowerUp) {
            switch(mode) {
                case MODE_MATAN:
                    if(revolution_param == REVOLUTION_MARIO) {
                        UnityEngine.Debug.Log("Matan#PowerUpAnimation:マリオ");
                        sp.sprite = sprite_mario_idle;
                    }
                    else if(revolution_param == REVOLUTION_MINIMATAN) {
                        UnityEngine.Debug.Log("Matan#PowerUpAnimation:進化");
                        sp.sprite = sprite_revolution;
                    }
                    else {
                        UnityEngine.Debug.Log("Matan#PowerUpAnimation:まあたん");
                        sp.sprite = sprite_matan_idle;
                    }
                    break;
                case MODE_SPAM:
                    if(revolution_param == REVOLUTION_MARIO
                        || revolution_param == REVOLUTION_MINIMATAN) {
                        sp.sprite = sprite_matan_idle;
                    }
                    else {
                        sp.sprite = sprite_spam_idle;
                    }
                    break;
            }
        }
        else {
            if(revolution_param != REVOLUTION_MARIO) {
                sp.sprite = sprite_mario_idle;
            }
            else {
                switch(mode) {
                    case MODE_SPAM:
                        sp.sprite = sprite_spam_idle;
                        break;
                    case MODE_MATAN:
                        sp.sprite = sprite_matan_idle;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Runs in the step after a Finished flag is set. The damage path sets mode back to MARIO,
    /// sends Damaged to each child and starts the Throughing blink. Both paths reset PowerUpSpeed
    /// and restore vCash.
    /// </summary>
    public void FinishPowerUpAnimation() {
        UnityEngine.Debug.Log("matan#FinishPowerUpAnimation");
        if(!isDamagingFinished) {
            isPowerUpFinished = false;
            an.SetBool("IsPowerUp", false);
            an.SetTrigger("IsPowerUpEnded");
        }
        else {
            isDamagingFinished = false;
            an.SetBool("IsDamaged", false);
            an.SetTrigger("IsDamagingEnded");
            mode = MODE_MARIO;
            foreach(Transform child_tr in tr) {
                child_tr.gameObject.SendMessage("Damaged", true);
            }
            isThroughing = true;
        }
        gameManager.NoticeEndOfPowerUp();
        an.SetFloat("PowerUpSpeed", 1);
        rb.velocity = vCash;
    }

    /// <summary>
    /// Crouch is checked first so CheckThrow sees this step's isShitDowning.
    /// </summary>
    public void CheckInputForAnimation() {
        CheckShitDown();
        CheckThrow();
    }

    /// <summary>
    /// Only SPAM on the ground can crouch, while standing up works in any state once crouched. A
    /// press and release flagged together toggle the crouch.
    /// </summary>
    public void CheckShitDown() {
        string down_code = "NONE";
        if(iM.down_down && iM.down_keep && iM.down_up) {
            //トゲゾーの上に乗ってる状態で↓が押されていて、トゲゾーの上から降りた場合「down(同時押し)」の条件を満たしてしちゃう問題。関数CheckShitDownを呼び出した回数を数え、2回以上呼ばれた場合は同時押しじゃないようにして対応。
            if(isShitDowning) {
                down_code = "UP";
            }
            else {
                down_code = "DOWN";
            }
        }
        else if(iM.down_down) {
            down_code = "DOWN";
        }
        else if(iM.down_up) {
            down_code = "UP";
        }
        else if(iM.down_keep) {
            down_code = "KEEP";
        }
        UnityEngine.Debug.Log("matan#CheckShitDown:down_code=" + down_code);

        if(mode.Equals(MODE_SPAM)
            && down_code.Equals("DOWN") && !isFlyng) {
            //体積を半分にし、移動慣性力を返す
            isShitDowning = true;
            // Crouching also cancels a brake in progress.
            an.SetBool("IsShitDown", true);
            karada_sc.ShitDown(true);
            if(isBraking) {
                isBraking = false;
                an.SetBool("IsBraking", false);
            }
        }
        else if(isShitDowning && down_code.Equals("UP")) {
            isShitDowning = false;
            an.SetBool("IsShitDown", false);
            karada_sc.ShitDown(false);
        }
    }

    public void CheckThrow() {
        if(isThrowing) {
            // throwCount advances on every step while throwing. Trace: the throw step sets it to
            // 1, steps reaching 2 to 6 return, and the step reaching 7 clears isThrowing. A new
            // throw can start on the following step at the earliest.
            throwCount++;
        }
        //連続コンコンスパムを防ぐ＋isThrowingを立たせている時に条件を満たすと、コンコンしながら火の玉を出せる仕様を阻止する
        if(isThrowing && throwCount < THROW_COUNT) {
            return;
        }

        if(isThrowing && THROW_COUNT <= throwCount) {
            isThrowing = false;
            throwCount = 0;
            an.SetBool("IsThrow", false);
            return;
        }

        string b_code = "NONE";
        // Decodes B the same way as the down key in CheckShitDown.
        if(iM.b_down && iM.b_keep && iM.b_up) {
            if(isThrowing) {
                b_code = "UP";
            }
            else {
                b_code = "DOWN";
            }
        }
        else if(iM.b_down) {
            b_code = "DOWN";
        }
        else if(iM.b_up) {
            b_code = "UP";
        }
        else if(iM.b_keep) {
            b_code = "KEEP";
        }

        // A throw needs SPAM mode, a fresh B press, no crouch, power-up or miss, and fewer than
        // two thrown objects reported by gameManager.
        if(mode.Equals("SPAM") && b_code.Equals("DOWN")
            && !isShitDowning && !isPowerUp && !isMissing && gameManager.GetSpamThrowCount() < MAX_SPAM_THROW_COUNT) {

            isThrowing = true;
            an.SetBool("IsThrow", true);

            if(isBraking) {
                isBraking = false;
                an.SetBool("IsBraking", false);
            }
            throwCount++;

            ThrowSpam();
        }
    }

    public void ThrowSpam() {
        GameObject g = (GameObject)Instantiate(Resources.Load("Prefabs/Spam_Throw"));
        // Example: rb at (10, 2) facing right spawns at (10.372, 1.662); when flipped it spawns at
        // (9.628, 1.662).
        if(!sp.flipX) {
            g.GetComponent<Spam_Throw>().Initialize(rb.position + SPAM_MOUTH_POSITION_OFFSET, this.gameObject);
        }
        else {
            //一度反転した場合は画像の正面が反対に。画像倒せと思うかもしれないが、前回プレイヤー操作した向きと関係なくshe_thow()は呼ばれるので、これを防ぐ
            Vector2 next_offset = new Vector2(-SPAM_MOUTH_POSITION_OFFSET.x, SPAM_MOUTH_POSITION_OFFSET.y);
            g.GetComponent<Spam_Throw>().Initialize(rb.position + next_offset, this.gameObject);
        }
        aS.PlayOneShot(se_throw);
    }

    /// <summary>
    /// ブレーキ減速アニメーション用
    /// </summary>
    public string CheckBForDeceleration() {
        // Release beats press, which beats hold, when several B flags are set in the same step.
        if(iM.b_up) {
            return "UP";
        }
        if(iM.b_down) {
            return "DOWN";
        }
        if(iM.b_keep) {
            return "KEEP";
        }
        return "NONE";
    }

    public void Throughing() {
        float nextThroughingTime = throughing_time + Time.deltaTime;
        // After 2 s the blink ends: every child except Matan_For_TreadingOn returns to
        // LAYER_PLAYER and the sprite is opaque white again.
        if(THROUGHING_SECOND < nextThroughingTime) {
            isThroughing = false;
            throughing_time = 0;
            foreach(Transform child_tr in tr) {
                if(!child_tr.gameObject.name.Equals("Matan_For_TreadingOn")) {
                    child_tr.gameObject.layer = LAYER_PLAYER;
                }
            }
            sp.color = Color.white;
            return;
        }

        // Visibility flips only when the elapsed time crosses a multiple of 0.075 s. Example: 0.07
        // to 0.09 crosses 0.075 and flips, while 0.08 to 0.10 does not.
        if(Mathf.Floor(throughing_time / THROUGHING_FLASH_INTERVAL) == Mathf.Floor(nextThroughingTime / THROUGHING_FLASH_INTERVAL)) {
            //点滅処理しない状態
            throughing_time = nextThroughingTime;
            return;
        }
        else {
            throughing_time = nextThroughingTime;
            if(sp.color.Equals(Color.clear)) {
                sp.color = Color.white;
            }
            else {
                sp.color = Color.clear;
            }
        }
    }

    public void GetNice() {
        UnityEngine.Debug.Log("matan#getnice");
        // Wraps at 100, so the hundredth pickup gives a life through GetAmazon and the counter
        // starts again at 0.
        niceCount = (niceCount + 1) % 100;
        aS.Stop();
        aS.PlayOneShot(se_nice);
        if(niceCount == 0) {
            GetAmazon();
        }
        gameManager.NoticeGetNice(niceCount);
    }

    public void GetAmazon() {
        // Re-applies last step's sampled velocity and moves the transform one step along it from
        // pX, pY.
        Vector2 nextV = new Vector2(vX, vY);
        rb.velocity = nextV;
        tr.position = new Vector2(pX + vX * Time.deltaTime, pY + vY * Time.deltaTime);

        life++;
        aS.Stop();
        aS.PlayOneShot(se_1up);
    }

    public void KickKora() {
        aS.Stop();
        aS.PlayOneShot(se_kora_kick);
    }

    public void GetDrop() {
        // Drop then runs every step until its 10 s end, and gameManager is told at the start and
        // at the end.
        isDrop = true;
        gameManager.NoticeDrop();
    }

    public void Drop() {
        //ドロップによる回避成功中にカメバックした場合流れるのでodesu
        if(isThroughing && karada.gameObject.layer == LAYER_DAMAGED_PLAYER) {
            // Ends damage protection early. If a blink is running with the damaged layer still
            // set, every child except Matan_For_TreadingOn returns to LAYER_PLAYER while the blink
            // keeps going. The loop variable tr shadows the field, hence this.tr.
            foreach(Transform tr in this.tr) {
                if(!tr.gameObject.name.Equals("Matan_For_TreadingOn")) {
                    tr.gameObject.layer = LAYER_PLAYER;
                }
            }
        }

        float next_time = drop_time + Time.deltaTime;
        // The colour steps on 0.075 s boundaries. The end test runs only on those steps, so the
        // effect ends on the first boundary after DROP_TIME.
        if(Mathf.Floor(drop_time / DROP_ANIMATION_INTERVAL) == Mathf.Floor(next_time / DROP_ANIMATION_INTERVAL)) {
            drop_time = next_time;
            return;
        }
        else {
            drop_time += Time.deltaTime;
            drop_index = (drop_index + 1) % 3;
            sp.color = DROP_COLORS[drop_index];

            if(DROP_TIME < drop_time) {
                isDrop = false;
                drop_time = 0;
                drop_index = 0;
                sp.color = Color.white;
                gameManager.NoticeEndOfDrop();
            }
        }

    }

    /// <summary>
    /// Feet height for the current mode; a mode outside the three constants gives 1000.
    /// </summary>
    public float GetBottom() {
        switch(mode) {
            case MODE_MARIO:
                return tr.position.y - 0.5f;
            case MODE_MATAN:
            case MODE_SPAM:
                return tr.position.y - 1f;
        }
        return 1000f;
    }

    public void Spawn() {
        // Clears only isPausing; velocity is not restored.
        isPausing = false;
    }

    public void Clear() {
        // Starts the scripted sequence that ClearAnimation runs from the next FixedUpdate. It
        // resets niceCount, sends Clear to the object named Hata(Clone) and moves everything to
        // the ghost layer.
        isClear = true;
        niceCount = 0;

        rb.velocity = Vector2.zero;
        sp.flipX = true;
        an.SetTrigger("IsClear");
        gameManager.NoticeClear();
        GameObject.Find("Hata(Clone)").SendMessage("Clear");

        this.gameObject.layer = LAYER_GHOST;
        foreach(Transform tr in this.tr) {
            tr.gameObject.layer = LAYER_GHOST;
        }
    }

    public void ClearAnimation() {
        // Each phase change resets the timer and calls ClearAnimation again, so the next phase
        // starts in the same step.
        if (clearAnimationFase == 0) //ポールを下る
        {
            UnityEngine.Debug.Log("matan#clearanimation:ポール:(rb.posi.x, y)=(" + rb.position.x + ", " + rb.position.y + ")");
            Animation(true);
            clearAnimation_time += Time.deltaTime;
            // The phase ends once the bottom is at -4.3 and POLE_TIME has passed since the phase
            // began, counting the slide. Example: starting with the bottom at -1, the 3.3 unit
            // slide takes about 0.51 s, followed by about 0.49 s of waiting.
            if(GetBottom() <= -4.3f && POLE_TIME <= clearAnimation_time) {
                clearAnimation_time = 0;
                clearAnimationFase++;
                ClearAnimation();
            }
            else if(GetBottom() <= -4.3f && clearAnimation_time < POLE_TIME) {
                return;
            }
            else {
                float nextY = tr.position.y + (-POLE_VY * Time.deltaTime);
                // Clamps the slide so the bottom stops exactly at -4.3.
                if(nextY - GetHeightUnderCenter() < -4.3f) {
                    nextY = -4.3f + GetHeightUnderCenter();
                }
                rb.position = new Vector2(tr.position.x, nextY);
            }
        }
        else if (clearAnimationFase == 1) //０．６秒くらい待って、反転
        {
            UnityEngine.Debug.Log("matan#clearanimation:反転:(rb.posi.x, y)=(" + rb.position.x + ", " + rb.position.y + ")");
            // A timer of 0 marks the first step of the phase; the timer gains dt straight away, so
            // this branch runs once.
            if(clearAnimation_time == 0) {
                sp.flipX = false;
                // Mirrors x about the line at GetClearPoleSetPosition_LeftVer().x + 0.5, so x' =
                // 2*(p + 0.5) - x. Example: p = 100 and x = 100.2 give 100.8.
                float distance = gameManager.GetClearPoleSetPosition_LeftVer().x + 0.5f - tr.position.x;
                tr.position = new Vector2(tr.position.x + distance * 2, tr.position.y);
                clearAnimation_time += Time.deltaTime;
            }
            else {
                clearAnimation_time += Time.deltaTime;
                if(CLEAR_FLIPX_TIME <= clearAnimation_time) {
                    clearAnimationFase++;
                    clearAnimation_time = 0;
                    ClearAnimation();
                }
            }
        }
        else if(clearAnimationFase == 2) //ジャンプ
        {
            UnityEngine.Debug.Log("matan#clearanimation:飛び降り:(rb.posi.x, y)=(" + rb.position.x + ", " + rb.position.y + ")");
            Animation(true);

            if(clearAnimation_time == 0) {
                an.SetTrigger("IsClearJump");
                // The jump-off starts at (3, 0) and gains -50/s² each step until the bottom
                // reaches -5.5, where it is snapped to that height and walking starts.
                clearFreeFall_v = new Vector2(3, 0);
            }
            else if(GetBottom() <= -5.5f) {
                tr.position = new Vector2(tr.position.x, -5.5f + GetHeightUnderCenter());
                clearAnimationFase++;
                clearAnimation_time = 0;
                an.SetTrigger("ClearWalk");
                rb.velocity = Vector2.zero;
                ClearAnimation();
                return;
            }
            else {
                //自由落下処理
                clearFreeFall_v += new Vector2(0, -50 * Time.deltaTime);
            }

            clearAnimation_time += Time.deltaTime;
            rb.velocity = clearFreeFall_v; //ローカルの変数を介しても問題ない
        }
        else if(clearAnimationFase == 3) //ゴール越え
        {
            UnityEngine.Debug.Log("matan#clearanimation:歩く:(rb.posi.x, y)=(" + rb.position.x + ", " + rb.position.y + ")");
            Animation(true);
            // Walks right at WALK_SPEED until 7.5 units short of gameManager.GetMaxPositionX().
            // Phase 4 then matches no branch, so the body stays still.
            if(gameManager.GetMaxPositionX() - 7.5f <= tr.position.x) {
                clearAnimationFase++;
                rb.velocity = Vector2.zero;
                an.SetTrigger("IsRanmaru");
                gameManager.NoticeHappyBirthday();
            }
            else {
                // Reads the velocity from the previous step, so the first walking step reports 0
                // and later ones report 6/10 = 0.6.
                an.SetFloat("ClearWalkSpeed", rb.velocity.x / DASH_SPEED);
                rb.velocity = new Vector2(WALK_SPEED, 0);
            }
        }
    }

    /// <summary>
    /// Distance from the pivot down to the feet for the current mode; a mode outside the three
    /// constants gives -1.
    /// </summary>
    public float GetHeightUnderCenter() {
        switch(mode) {
            case MODE_MARIO:
                return 0.5f;
            case MODE_MATAN:
            case MODE_SPAM:
                return 1f;
        }
        return -1;
    }

    public void TimeOver() {
        // Takes the same miss path as Damaged in MARIO mode but for any mode; SPAM uses the MATAN
        // miss sprite. miss_time is reset so MissAnimation's delay counts from here. Velocity is
        // not changed.
        isTimeOver = true;
        life--;
        miss_time = 0;
        this.gameObject.layer = LAYER_GHOST;
        foreach(Transform tr in this.tr) {
            tr.gameObject.layer = LAYER_GHOST;
        }
        isMissing = true;
        an.SetBool("IsMiss", true);
        switch(mode) {
            case MODE_MARIO:
                sp.sprite = sprite_mario_miss;
                break;
            case MODE_MATAN:
            case MODE_SPAM:
                sp.sprite = sprite_matan_miss;
                break;
        }
        aS.Stop();
        aS.PlayOneShot(se_miss);
    }

    public void Respawn(int nextLife) {
        // Overwrites the static life shared by all instances.
        life = nextLife;
    }
}
