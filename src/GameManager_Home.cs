/*
 * Runs the home screen, where two text labels blink in step. A Space press starts loading the Play
 * scene behind a black change-scene screen, which is allowed to activate LOAD_DELAY (2.5 s) later.
 * Input is polled each frame by the input manager and reset at the end of each fixed step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager_Home : MonoBehaviour
{
    // 定数
    private const float PRESS_SPACE_ANGLE_SPEED = 0.04f;
    private const float LOAD_DELAY = 2.5f; // 2f sound_start + 0.5
    // 変数
    // 点滅系
    float angle = Mathf.PI / 2f;
    // scene移動系
    AsyncOperation loadScene;
    float loadDelay;
    // その他
    Tools.InputManager iM;
    GameObject mainCamera;

    // UI
    Text text_pressSpace;
    Image background;
    Text text_home_c;
    public Text changeScene_world;
    public Image changeScene_mario;
    public Text changeScene_closs;
    public Text changeScene_life;
    Text text_menu_matan;

    // flag
    bool isLoading;

    void Start()
    {
        iM = new Tools.InputManager();

        text_pressSpace = GameObject.Find("Text_PressSpace").GetComponent<Text>();
        background = GameObject.Find("Background").GetComponent<Image>();
        mainCamera = GameObject.Find("MainCamera");
        text_home_c = GameObject.Find("Text_Home_C").GetComponent<Text>();
        text_menu_matan = GameObject.Find("Text_Menu_Matan").GetComponent<Text>();
    }

    void Update()
    {
        // CheckPerUpdate runs each frame, and ResetPerFixedUpdate runs at the end of FixedUpdate,
        // after CheckSpace has read space_down.
        iM.CheckPerUpdate();
    }

    void FixedUpdate()
    {
        // scene移動
        if (isLoading)
        {
            loadDelay += Time.deltaTime;
            if (loadDelay >= LOAD_DELAY)
            {
                loadScene.allowSceneActivation = true;
                isLoading = false;
            }
        }

        // Space is ignored while a load is pending, so a second load is not started during the
        // wait.
        if (!isLoading)
        {
            CheckSpace();
        }
        BlinkPressSpace();
        BlinkMenuMatan();

        iM.ResetPerFixedUpdate();
    }

    public void BlinkPressSpace()
    {
        // angle starts at π/2, which gives full opacity. At 0.04 per step, |sin| repeats every
        // π/0.04 ≈ 79 steps, about 1.6 s at 0.02 s steps.
        angle = (angle + PRESS_SPACE_ANGLE_SPEED) % 360;
        byte alpha = (byte)(Mathf.Abs(Mathf.Sin(angle)) * 255);
        Color32 c = text_pressSpace.color;
        text_pressSpace.color = new Color32(c.r, c.g, c.b, alpha);

        Debug.Log("Gamemanager_home#blinkPressSpace:nextColor=" + text_pressSpace.color);
    }

    public void BlinkMenuMatan()
    {
        // Reuses angle without advancing it, reading the value BlinkPressSpace set in the same
        // step, so both labels blink in phase.
        byte alpha = (byte)(Mathf.Abs(Mathf.Sin(angle)) * 255);
        Color32 c = text_menu_matan.color;
        text_menu_matan.color = new Color32(c.r, c.g, c.b, alpha);
    }

    public void CheckSpace()
    {
        Debug.Log("gamemanager_home#checkspace");
        if (iM.space_down)
        {
            // 話すの終了、ゲーム開始
            loadScene = SceneManager.LoadSceneAsync("Play");
            loadScene.allowSceneActivation = false;
            isLoading = true;

            DisplayStart();
        }
    }

    public void DisplayStart()
    {
        // Hides the home labels and shows the change-scene labels for the 2.5 s wait.
        background.color = Color.black;
        text_home_c.enabled = false;
        text_pressSpace.enabled = false;
        text_menu_matan.enabled = false;
        changeScene_world.enabled = true;
        changeScene_mario.enabled = true;
        changeScene_closs.enabled = true;
        changeScene_life.enabled = true;
    }
}
