/*
 * Runs a scripted birthday sequence in three timed phases, advanced by repeated FixedUpdate calls.
 * First a background image panel slides left while a birthday track plays. Then a UI panel drops
 * into view as the character is spawned. Last, two paper pieces fly apart in an arc while two
 * sparkle images blink. animation_fase and animation_time hold the state, and each phase ends by
 * advancing the phase, zeroing the clock and calling Animation again, so the next phase starts on
 * the same tick. The constructor finds every scene object by name, so all of them must exist when
 * it runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class HappyBirthdayManager
{
    private float HAPPYBIRTHDAY_BGM_TIME = 10.0f;
    private float UIPANEL_TIME = 0.2f;
    private float CLUCKER_TIME = 4.35f;
    private float CLUCKER_VX = 2000.0f;
    private int KIRAKIRA_INTERVAL = 5;
    private float FINISH_TIME = 2.0f;

    private float PANEL_IMAGES_SPEED;
    private float UIPANEL_SPEED;

    /// <summary>
    /// Vertical speed of the paper pieces. It starts upward and loses 5000 per second in phase 2,
    /// so it turns downward after one second.
    /// </summary>
    private float clucker_vY = 5000.0f;
    private GameManager gameManager;

    private Shiro shiro_sc;
    private AudioSource gM_sS;
    private RectTransform panel_matanImages_rt;
    private RectTransform panel_ui_rt;
    private RectTransform left_clucker_rt;
    private RectTransform right_clucker_rt;
    private Image kirakira_alpha;
    private Image kirakira_white;
    private Canvas ui_canvas;

    private float animation_time = 0.0f;
    /// <summary>
    /// Values 0 to 2 select a phase. After phase 2 ends the value becomes 3, which no case handles,
    /// so Animation then does nothing.
    /// </summary>
    private int animation_fase = 0;

    /// <summary>
    /// Counts phase-2 ticks modulo KIRAKIRA_INTERVAL; the sparkle images flip on every fifth tick.
    /// </summary>
    private int kirakira_frame = 0;

    /// <summary>
    /// Distance the UI panel has already moved in phase 1, used to stop it at exactly 1400 units.
    /// </summary>
    private float total_moveY = 0.0f;

    private bool isPlaying = false;

    public HappyBirthdayManager(GameManager gameManager, bool isStart)
    {
        this.isPlaying = isStart;
        this.gameManager = gameManager;
        this.shiro_sc = GameObject.Find("Shiro(Clone)").GetComponent<Shiro>();

        this.gM_sS = gameManager.GetComponent<AudioSource>();
        this.panel_matanImages_rt = GameObject.Find("Panel_Background_Image").GetComponent<RectTransform>();
        this.panel_ui_rt = GameObject.Find("Panel_HappyBirthday").GetComponent<RectTransform>();
        this.left_clucker_rt = GameObject.Find("Image_Left_Paper").GetComponent<RectTransform>();
        this.right_clucker_rt = GameObject.Find("Image_Right_Paper").GetComponent<RectTransform>();
        this.kirakira_alpha = GameObject.Find("Image_Kirakira_alpha").GetComponent<Image>();
        this.kirakira_white = GameObject.Find("Image_Kirakira_white").GetComponent<Image>();
        this.ui_canvas = GameObject.Find("UIs").GetComponent<Canvas>();

        // 11000 units over the 10 s track gives 1100 units per second, so the panel travels about
        // 11000 units before phase 0 ends.
        PANEL_IMAGES_SPEED = 11000.0f/ HAPPYBIRTHDAY_BGM_TIME;
        // 1650 / 0.2 = 8250 units per second, but phase 1 cuts the move at 1400 units, so the drop
        // takes about 0.17 s.
        UIPANEL_SPEED = 1650.0f / UIPANEL_TIME;

        // Only the alpha sparkle is forced off here. The white one keeps its scene state, and both
        // flip together from whatever states they start in.
        kirakira_alpha.enabled = false;

        if (isStart)
        {
            Start();
        }
    }

    public void FixedUpdate()
    {
        if (isPlaying)
        {
            Animation();
            // The clock advances after Animation, so the very first call sees exactly 0.
            animation_time += Time.deltaTime;
        }
    }

    public void Start()
    {
        isPlaying = true;
    }

    public void Animation()
    {
        switch (animation_fase)
        {
            case (0):   // BGMかかり始め 
                // True only on the first tick, so the track starts once; later phases reset the
                // clock but no longer reach this case.
                if (animation_time == 0)
                {
                    gM_sS.PlayOneShot(Resources.Load<AudioClip>("Sounds/BGMs/happyBirthday"));
                    panel_matanImages_rt.localPosition -= new Vector3(PANEL_IMAGES_SPEED * Time.deltaTime, 0, 0);
                }
                else
                {
                    if (animation_time < HAPPYBIRTHDAY_BGM_TIME)
                    {
                        panel_matanImages_rt.localPosition -= new Vector3(PANEL_IMAGES_SPEED * Time.deltaTime, 0, 0);
                    }
                    else
                    {
                        if (HAPPYBIRTHDAY_BGM_TIME <= animation_time)
                        {
                            gM_sS.PlayOneShot(Resources.Load<AudioClip>("Sounds/SEs/fumitsuke"));
                            // Spawn uses UIPANEL_TIME as the rise duration, the same value that
                            // sets the UI panel's speed.
                            shiro_sc.Spawn(UIPANEL_TIME);
                            ui_canvas.sortingLayerID = SortingLayer.NameToID("Default");

                            animation_fase++;
                            animation_time = 0.0f;
                            // Runs phase 1's first step on this same tick, with the clock at zero.
                            Animation();
                        }
                    }
                }
                break;

            case (1):
                // UIパネル登場
                float moveY = UIPANEL_SPEED * Time.deltaTime;
                // buffer keeps the distance covered before this step, so the last step can move
                // only what remains.
                float buffer = total_moveY;
                total_moveY += moveY;
                if (total_moveY < 1400)
                {
                    panel_ui_rt.localPosition -= new Vector3(0, moveY, 0);
                }
                else
                {
                    // With a 0.02 s step each move is 165. After eight ticks the total is 1320 and
                    // the ninth would reach 1485, so this moves only 80 and the panel lands at
                    // exactly 1400.
                    panel_ui_rt.localPosition -= new Vector3(0, 1400 - buffer, 0);

                    animation_fase++;
                    // crackerクラス鳴らす用のSE
                    gM_sS.PlayOneShot(Resources.Load<AudioClip>("Sounds/SEs/clucker"));
                    // クラッカー用拍手
                    gM_sS.PlayOneShot(Resources.Load<AudioClip>("Sounds/SEs/audience"));
                    animation_time = 0.0f;
                    Animation();
                }
                break;

            case (2):
                // クラッカー起動
                if (animation_time < CLUCKER_TIME)
                {
                    // Constant downward acceleration: with a 0.02 s step the speed drops by 100
                    // per tick, and vy is that speed times the step, the distance for this tick.
                    clucker_vY += -5000 * Time.deltaTime;
                    float vy = clucker_vY * Time.deltaTime;
                    // The two pieces mirror each other: the same vertical move and opposite
                    // horizontal moves of 2000 units per second.
                    left_clucker_rt.localPosition += new Vector3(CLUCKER_VX * Time.deltaTime, vy, 0);
                    right_clucker_rt.localPosition += new Vector3(-CLUCKER_VX * Time.deltaTime, vy, 0);

                    kirakira_frame = (kirakira_frame + 1) % KIRAKIRA_INTERVAL;
                    if (kirakira_frame == 0)
                    {
                        kirakira_alpha.enabled = !kirakira_alpha.enabled;
                        kirakira_white.enabled = !kirakira_white.enabled;
                    }
                }
                else
                {
                    animation_fase++;
                    animation_time = 0.0f;
                    gameManager.NoticeEndOfHappyBirthdayAnimation();
                    // This lands in phase 3, which has no case, so the sequence ends here.
                    Animation();
                }
                break;
        }
    }
}
