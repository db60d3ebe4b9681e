/*
 * Builds the level from two comma-separated text resources, then runs the play scene as a state
 * machine in FixedUpdate. Other scripts report events through the Notice methods, which set flags,
 * pause or restart the objects registered in moving_objects, and drive the audio manager. Each
 * FixedUpdate then handles only the first active state, in the order birthday, scene loading,
 * miss, trip underground, trip to the overworld, countdown. Scene loads start with activation held
 * back and are released after a delay or by a birthday event. Awake must finish the map before
 * Start, which reads the pipes CreateMap found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class GameManager : MonoBehaviour
{
    // 定数
    // ファイル読み込み
    private const string MAP_OVERWORLD_BACKGROUND = "Maps/1_1_overworld_background";
    private const string MAP_OVERWORLD_OBJECT = "Maps/1_1_overworld_object";
    private const int AREA_WIDTH = 16;
    private const int AREA_HEIGHT = 14;
    private const float GO_TO_UNDERGROUND_TIME = 2f;
    private const float SPAWN_SPEED = 2f;
    private const float GAME_TIME = 400f;
    /// <summary>
    /// Game seconds pass 2.2 times faster than real ones, so the 400 count runs out after about 182
    /// real seconds.
    /// </summary>
    private const float GAME_TIME_A = 2.2f;
    private const float MISS_TIME = 4f;
    private const float LOAD_DELAY = 2.5f; // 2f sound_start + 0.5f
    private const float GAMEOVER_DELAY = 4f;
    private const float CLEAR_TIME = 30f; // game_clear時間は保守的に設定
    private const float HAPPYBIRTHDAY_TIME = 1.5f;
    private const float HAPPYBIRTHDAY_SPEED = 1000f;
    private const float HAPPYBIRTHDAY_PAPER_TIME = 4.35f;
    private const float HAPPYBIRTHDAY_PAPER_SPEED_X = 2000f;
    private const float AUDIENCE_TIME = 4.7f;
    // 変数
    public string world = "OVERWORLD";
    private string[] str_map_overworld_object;
    private string[] str_map_overworld_background;
    /// <summary>
    /// Holds one entry per object row, each already split on commas; its count gives the map length
    /// for GetMaxPositionX.
    /// </summary>
    private List<string[]> o_lines; // textファイルを'\n'で分けた一行ごと
    /// <summary>
    /// Holds the objects added by RegistMovingObject, which are the ones paused, restarted, counted
    /// and warped by the Notice methods. The player is told apart from the rest by the clone name
    /// "Matan(Clone)".
    /// </summary>
    private List<GameObject> moving_objects;
    private float volume;

    // map編集画面
    public float go_to_underground_time;  // 地下に移動を始めるまで
    public float go_to_overWorld_time;  // 地表に移動を始めるまで
    public Vector2 clearPoleSetPosition_LeftVer;  // オブジェクトに渡す

    // プレイ画面
    // 秒数の計算
    public float game_time;
    public int display_time;
    private float miss_time; //時間 fps
    private AsyncOperation loadScene;
    private float loadDelay;
    private float clear_time; //GameClearの時間 fps
    private float happyBirthday_time;

    // その他
    Tools.Factory f;
    Tools.AudioManager aM;
    public GameObject mainCamera;
    private Transform mainCamera_tr;
    private GameObject matan;
    public Text text_nice;
    private Matan matan_sc;
    private Text text_time;
    private Image background;
    public Text changeScene_world;
    public Image changeScene_mario;
    public Text changeScene_closs;
    public Text changeScene_life;
    private Text text_pressSpace;
    private Text text_home_c;
    public Text text_gameOver;
    private Text text_mode;

    // map
    private GameObject toUndergroundDokan;
    private GameObject chikaDokan;
    private Dokan toUndergroundDokan_sc;
    private Dokan chikaDokan_sc;

    // Happy Birthday
    public Text text_years_number;
    public Text text_years;
    public Text text_happyBirthDay;
    public Image image_baroon;
    private Text text_score;
    private Image image_nice;
    private Text text_world_title;
    private Text text_world;
    private Text text_time_title;
    private GameObject panel_happyBirthday;
    private RectTransform panel_hb_rt;
    private RectTransform left_paper_rt;
    private RectTransform right_paper_rt;
    private HappyBirthdayManager happyBirthdayManager;
    /// <summary>
    /// Vertical speed of the paper images for PaperAnimation; it starts upward and PaperAnimation
    /// takes 5000 per second off it.
    /// </summary>
    private float happyBirthday_vY = 5000;

    // flag
    private bool isMiss;
    private bool isApproachingBath;
    private bool isGoToUnderground;
    private bool isGoToOverWorld;
    private bool isPlaying;
    private bool isLoading;
    private bool isGameOver;
    private bool isClear;

    // happyBirthday flag
    private bool isHappyBirthday;
    private bool isClunkered;
    private bool isAudienced;

    private int frameCount;

    void Awake()
    {
        // Rows are split on "\r\n" only, so each text asset needs Windows line endings; with bare
        // "\n" endings a whole file becomes one row.
        str_map_overworld_background = Resources.Load<TextAsset>(MAP_OVERWORLD_BACKGROUND).text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
        str_map_overworld_object = Resources.Load<TextAsset>(MAP_OVERWORLD_OBJECT).text.Split(new string[] { "\r\n" }, StringSplitOptions.None);

        if (str_map_overworld_object == null)
        {
            mainCamera.GetComponent<Camera>().backgroundColor = Color.red;
        }

        // map作成を移す
        f = new Tools.Factory(str_map_overworld_object.Length);
        o_lines = new List<string[]>();

        // map作成
        CreateMap();

        aM = new Tools.AudioManager(GetComponent<AudioSource>());

        moving_objects = new List<GameObject>();
    }

    void Start()
    {
        // Runs before the UI lookups below, so it must not touch text_time or the other fields
        // they fill.
        GameStart();
        mainCamera_tr = mainCamera.GetComponent<Transform>();

        // UI参照
        text_time = GameObject.Find("Text_Time").GetComponent<Text>();
        background = GameObject.Find("Background").GetComponent<Image>();
        text_home_c = GameObject.Find("Text_Home_C").GetComponent<Text>();
        text_pressSpace = GameObject.Find("Text_PressSpace").GetComponent<Text>();
        text_mode = GameObject.Find("Text_Mode").GetComponent<Text>();
        // Needs the "ja" and "k" pipes found by CreateMap in Awake; a map without either leaves
        // the field null and this line throws.
        toUndergroundDokan_sc = toUndergroundDokan.GetComponent<Dokan>();
        chikaDokan_sc = chikaDokan.GetComponent<Dokan>();

        text_score = GameObject.Find("Text_Score").GetComponent<Text>();
        image_nice = GameObject.Find("Nice").GetComponent<Image>();
        text_world_title = GameObject.Find("Text_World_Title").GetComponent<Text>();
        text_world = GameObject.Find("Text_World").GetComponent<Text>();
        text_time_title = GameObject.Find("Text_Time_Title").GetComponent<Text>();

        panel_happyBirthday = GameObject.Find("Panel_HappyBirthday");
        panel_hb_rt = panel_happyBirthday.GetComponent<RectTransform>();
        left_paper_rt = GameObject.Find("Image_Left_Paper").GetComponent<RectTransform>();
        right_paper_rt = GameObject.Find("Image_Right_Paper").GetComponent<RectTransform>();
    }

    void Update()
    {
        // Audio is updated every rendered frame, while the game logic below runs once per fixed
        // step.
        aM.Update();
    }

    void FixedUpdate()
    {
        // happyBirthdayテリトリー
        if (isHappyBirthday)
        {
            // Each state below returns, so one fixed step serves only the highest-priority active
            // state, and the countdown stops during every transition, miss, load and the birthday
            // sequence.
            happyBirthdayManager.FixedUpdate();
            return;
        }

        // sceneLoadのテリトリー
        if (isLoading)
        {
            loadDelay += Time.deltaTime;
            Debug.Log("gamemanager#fixedupdate:loadDelay=" + loadDelay);
            // The wait depends on why the load started: 2.5 s after a miss with lives left, 4 s
            // after game over and 30 s after a clear. The clear check wins whenever isClear is
            // set.
            if (loadDelay >= LOAD_DELAY && !isGameOver && !isClear)
            {
                loadScene.allowSceneActivation = true;
                isLoading = false;
            }
            else if (loadDelay >= GAMEOVER_DELAY && isGameOver && !isClear)
            {
                loadScene.allowSceneActivation = true;
                isLoading = false;
            }
            else if (loadDelay >= CLEAR_TIME && isClear)
            {
                loadScene.allowSceneActivation = true;
                isLoading = false;
            }

            return;
        }

        // miss
        if (isMiss)
        {
            // Miss counts up to MISS_TIME before choosing between a reload of Play and GameOver.
            Miss();
            return;
        }

        // go_to_underground
        if (isGoToUnderground)
        {
            go_to_underground_time += Time.deltaTime;

            // After 2 s of the pipe animation the camera is moved first, then the player is
            // spawned and the underground music starts.
            if (go_to_underground_time > GO_TO_UNDERGROUND_TIME)
            {
                // musicに行く前に実行
                mainCamera.SendMessage("GoToUnderground");
                go_to_underground_time = 0;
                isGoToUnderground = false;

                matan.SendMessage("Spawn", true);
                aM.UndergroundStart();
            }

            return;
        }

        // go_to_overWorld
        if (isGoToOverWorld)
        {
            float nextGTOWTime = go_to_overWorld_time + Time.deltaTime; // 毎回計算すると、ずれが生じる

            Debug.Log("gameManager#fixedUpdate:isGoToOverWorld, go_to_overWorld_time=" + go_to_overWorld_time + ", nextGTOWTime=" + nextGTOWTime);

            // 0.02秒分の差で、音とワープ処理を実行させる
            if (go_to_overWorld_time < GO_TO_UNDERGROUND_TIME && GO_TO_UNDERGROUND_TIME <= nextGTOWTime)
            {
                // Runs only on the step that crosses 2 s, for example going from 1.99 to 2.01. It
                // moves the camera to the x of the pipe from GetFromChikaDokan and starts the
                // overworld music.
                Vector3 to = new Vector3(GetFromChikaDokan().position.x, 0, -10);
                mainCamera.SendMessage("GoToOverWorld", to);
                aM.OverWorldStart();

                go_to_overWorld_time = nextGTOWTime;
            }
            else if (GO_TO_UNDERGROUND_TIME < go_to_overWorld_time && GO_TO_UNDERGROUND_TIME + SPAWN_SPEED - 0.2f <= nextGTOWTime)
            {
                // Ends the trip once the time reaches 2 + 2 - 0.2 = 3.8 s, so the player spawns
                // about 1.8 s after the camera moved.
                isGoToOverWorld = false;
                go_to_overWorld_time = 0;

                matan.SendMessage("Spawn", true);
                go_to_overWorld_time = nextGTOWTime;
            }
            else
            {
                go_to_overWorld_time = nextGTOWTime;
            }

            return;
        }

        // time
        if (isPlaying)
        {
            // For example, a 0.02 s step adds 0.044, and nextTime = floor(401 - game_time) stays
            // at 400 until game_time passes 1.
            game_time += Time.deltaTime * GAME_TIME_A;

            int nextTime = (int)Mathf.Floor(GAME_TIME - game_time + 1);

            // Hurry-up plays once, on the step the display drops from 100 or more to below 100,
            // around game_time 301.
            if (display_time >= 100 && nextTime < 100)
            {
                aM.HurryUp();
            }
            else if (nextTime == -1) // game_over
            {
                // -1 is reached when game_time passes 401, one game second after 0 is shown. Steps
                // of 0.044 are too small to jump past this one-wide window.
                TimeOver();
                return;
            }

            display_time = nextTime;

            text_time.text = display_time.ToString();
        }
    }

    // object作成
    public void CreateMap()
    {
        // 初期位置を-25にして、行の初めに++ 
        int x = -25;
        // Each text row is one map column: row j lands at x = j - 24, so the first row sits at x
        // -24.
        for (int j = 0; j < str_map_overworld_object.Length; j++)
        {
            x++;

            string[] o_line = str_map_overworld_object[j].Split(new char[] { ',' });
            o_lines.Add(o_line);
            // Background rows repeat when there are fewer of them than object rows. Each
            // background row needs at least as many entries as its object row, or bg_line[i]
            // throws.
            string[] bg_line = str_map_overworld_background[j % str_map_overworld_background.Length].Split(new char[] { ',' });

            // 初期位置を-8.5にして、、列の初めに++ 
            float y = -8.5f;
            // Entry i of a row lands at y = i - 7.5, so the first entry sits at y -7.5.
            for (int i = 0; i < o_line.Length; i++)
            {
                y++;

                GameObject gameObject;

                // Codes not listed here, including empty entries, place nothing in that cell.
                switch (o_line[i])
                {
                    // -
                    case "@":
                        matan = f.CreateMatan(x, y);
                        // Only the "@" code caches the Matan component that NoticePowerUp and
                        // TimeOver use.
                        matan_sc = matan.GetComponent<Matan>();
                        break;
                    case "@b":
                        matan = f.CreateMatan(x, y, true);
                        break;
                    // -
                    case "a":
                    // Single-letter codes such as "a", "c" and "A" build the same object as their
                    // "aa", "ca" and "Aa" forms.
                    case "aa":
                        f.CreateRengaBlock("aa", x, y);
                        break;
                    case "ab":
                        f.CreateRengaBlock("ab", x, y);
                        break;
                    // -
                    case "c":
                        f.CreateJimenBlock("ca", x, y);
                        break;
                    case "cb":
                        f.CreateJimenBlock("cb", x, y);
                        break;
                    // A combined code puts a ground block and a pipe in the same cell.
                    case "c:j":
                        f.CreateJimenBlock("ca", x, y);
                        f.CreateDokan("j", x, y);
                        break;
                    case "c:jb":
                        f.CreateJimenBlock("ca", x, y);
                        f.CreateDokan("jb", x, y);
                        break;
                    // -
                    case "e":
                        f.CreateKataiBlock(x, y);
                        break;
                    // -
                    case "ga":
                    case "gb":
                    case "gc":
                    case "gd":
                        f.CreateHatenaBlock(o_line[i], x, y);
                        break;
                    case "h":
                        f.CreateTenCoinBlock(x, y);
                        break;
                    case "ic":
                        f.CreateKakushiHatenaBlock("ic", x, y);
                        break;
                    // -
                    case "j":
                    case "ja":
                    case "jb":
                    case "jc":
                    case "k":
                        gameObject = f.CreateDokan(o_line[i], x, y);
                        // If a map has several "ja" or "k" pipes, the last one read is kept.
                        if (o_line[i].Equals("ja"))
                        {
                            toUndergroundDokan = gameObject;
                        }
                        else if (o_line[i].Equals("k"))
                        {
                            chikaDokan = gameObject;
                        }
                        break;
                    case "l":
                        f.CreateBath(x, y);
                        break;
                    // -
                    case "ma":
                    case "mb":
                        f.CreateMoyashi(o_line[i], x, y);
                        break;
                    // -
                    case "x":
                        // Kept so that GetClearPoleSetPosition_LeftVer can hand the pole's cell to
                        // other objects.
                        clearPoleSetPosition_LeftVer = new Vector2(x, y);
                        f.CreateClearPoleSet(x, y);
                        break;
                    case "y":
                        f.CreateShiroSet(x, y);
                        break;
                    case "z":
                        f.CreateMenuTitle(x, y);
                        break;
                    // -
                    case "A":
                        f.CreateKuribo("Aa", x, y);
                        break;
                    case "Ab":
                        f.CreateKuribo("Ab", x, y);
                        break;
                    case "C":
                        f.CreateNokonoko(x, y);
                        break;
                    // -
                    case "D":
                        f.CreateNice(x, y);
                        break;
                }

                // 背景担当
                switch (bg_line[i])
                {
                    // -
                    case "q":
                        // Background pieces are placed AREA_WIDTH (16) units to the right of the
                        // object cell with the same row and entry.
                        f.CreateYama(x + AREA_WIDTH, y);
                        break;
                    case "q:w":
                        f.CreateYama(x + AREA_WIDTH, y);
                        f.CreateKusa("w", x + AREA_WIDTH, y);
                        break;
                    // -
                    case "r":
                    case "s":
                    case "t":
                        f.CreateKumo(bg_line[i], x + AREA_WIDTH, y);
                        break;
                    // -
                    case "u":
                    case "v":
                    case "w":
                        f.CreateKusa(bg_line[i], x + AREA_WIDTH, y);
                        break;
                }
            }
        }

        // bottomWall
        GameObject gameObject_floor = GameObject.Find("BottomWall");
        // The floor spans the map length. With 200 rows it is 200 wide, centred at x 92 and y
        // -10.5.
        gameObject_floor.GetComponent<Transform>().localScale = new Vector2(str_map_overworld_object.Length, 1);
        gameObject_floor.GetComponent<Transform>().position = new Vector2(str_map_overworld_object.Length / 2f - 8f, -10.5f);
    }

    public GameObject SearchObject(float x, float y)
    {
        return f.SearchObject(x, y);
    }

    public void RegistMovingObject(GameObject gameObject)
    {
        Debug.Log("Gamemanager#RegistMovingObject:gameObject=" + gameObject + ", moving_objects=" + moving_objects);
        moving_objects.Add(gameObject);
    }

    public void NoticeDestroyed(GameObject gameObject)
    {
        // moving_objectsにあるか確認
        foreach (GameObject g in moving_objects)
        {
            Debug.Log("GameManager#NoticeDestroyed:削除【前】の中身" + g);
        }

        // Only the first matching reference is removed. An object the list does not hold is
        // treated as a fixed map object and passed to the factory.
        int theIndex = -1;
        for (int i = 0; i < moving_objects.Count; i++)
        {
            GameObject g = moving_objects[i];
            if (gameObject == g)
            {
                theIndex = i;
                break;
            }
        }

        if (theIndex != -1)
        {
            moving_objects.RemoveAt(theIndex);
        }
        else
        {
            // 決まっている系のオブジェクトの削除
            f.NoticeDestroyed(gameObject);
        }

        foreach (GameObject g in moving_objects)
        {
            Debug.Log("GameManager#NoticeDestroyed:削除【後】の中身" + g);
        }
    }

    public void NoticePowerUp()
    {
        foreach (GameObject g in moving_objects)
        {
            // matanはそのまま
            if (!g.name.Equals("Matan(Clone)"))
            {
                // Instantiated copies get the "(Clone)" suffix, so this name test skips the
                // player's instance and pauses everything else.
                g.SendMessage("Pause", true);
            }
        }

        // Reads matan_sc, which only the "@" map code sets.
        if (matan_sc.mode.Equals("MATAN"))
        {
            text_mode.text = "MATAN";
        }
        else
        {
            text_mode.text = "SPAM";
        }
    }

    public void NoticeEndOfPowerUp()
    {
        foreach (GameObject g in moving_objects)
        {
            // matanはそのまま
            if (!g.name.Equals("Matan(Clone)"))
            {
                // Undoes the Pause sent by NoticePowerUp.
                g.SendMessage("Restart", true);
            }
        }
    }

    public void Miss()
    {
        miss_time += Time.deltaTime;

        // Reached MISS_TIME (4 s) after NoticeMiss; isMiss is cleared first so this branch runs
        // once.
        if (miss_time >= MISS_TIME)
        {
            isMiss = false;
            // With lives left, Play is reloaded behind the black change-scene screen and released
            // 2.5 s later by FixedUpdate; with none, GameOver takes over.
            if (Matan.life != 0)
            {
                // ライフがあるなら
                loadScene = SceneManager.LoadSceneAsync("Play");
                loadScene.allowSceneActivation = false;
                isLoading = true;

                background.color = Color.black;
                text_home_c.enabled = false;
                text_pressSpace.enabled = false;
                changeScene_world.enabled = true;
                changeScene_mario.enabled = true;
                changeScene_closs.enabled = true;
                changeScene_life.enabled = true;
                text_time.text = "400";
                changeScene_life.text = Matan.life.ToString(); // staticを使うと、scene移動してもlifeが受け継がれる
                string count = "×";
                // Pads the count to two digits, so 7 shows as ×07 and 12 as ×12.
                if (Matan.niceCount < 10)
                {
                    count = count + "0" + Matan.niceCount;
                }
                else
                {
                    count = count + Matan.niceCount;
                }
                text_nice.text = count;
            }
            else
            {
                GameOver();
            }
        }
    }

    public void GameOver()
    {
        // Set before isLoading so that FixedUpdate waits GAMEOVER_DELAY (4 s) instead of
        // LOAD_DELAY.
        isGameOver = true;

        loadScene = SceneManager.LoadSceneAsync("Home");
        loadScene.allowSceneActivation = false;
        isLoading = true;

        background.color = Color.black;
        text_home_c.enabled = false;
        text_pressSpace.enabled = false;

        text_gameOver.enabled = true;
        text_time.text = "";

        // The static counters are reset so the next run starts with 3 lives and a count of 0.
        Matan.life = 3;
        Matan.niceCount = 0;

        aM.GameOver();
    }

    public void NoticeMiss(bool isMiss)
    {
        // FixedUpdate then calls Miss every step until MISS_TIME has passed.
        this.isMiss = isMiss;

        // matan以外停止 gameoverなら、miss終了時にscene移動される
        foreach (GameObject g in moving_objects)
        {
            // matanはmiss終了まで動く
            if (!g.name.Equals("Matan(Clone)"))
            {
                g.SendMessage("Pause", true);
            }
        }

        aM.Miss();
    }

    public int GetSpamThrowCount()
    {
        foreach (GameObject g in moving_objects)
        {
            Debug.Log("GameManager#GetSpamThrowCount:moving_objectsの中身" + g);
        }

        int count = 0;
        Debug.Log("GameManager#GetSpamThrowCount:movingの数=" + moving_objects.Count);
        foreach (GameObject g in moving_objects)
        {
            // Counts by clone name, so only objects instantiated from a prefab named Spam_Throw
            // are counted.
            if (g.name.Equals("Spam_Throw(Clone)"))
            {
                count++;
            }
        }

        return count;
    }

    public bool CheckInsideArea(Transform object_tr)
    {
        // The integer halves are 8 and 7, plus a margin of 1. With the camera at (10, 0), an
        // object counts as inside for x strictly between 1 and 19 and y strictly between -8 and 8.
        if (mainCamera_tr.position.x - AREA_WIDTH / 2 - 1 < object_tr.position.x && object_tr.position.x < mainCamera_tr.position.x + AREA_WIDTH / 2 + 1
        && mainCamera_tr.position.y - AREA_HEIGHT / 2 - 1 < object_tr.position.y && object_tr.position.y < mainCamera_tr.position.y + AREA_HEIGHT / 2 + 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public List<GameObject> GetAllMovingObjects()
    {
        // Returns the live list, so a caller that changes it also changes what GameManager pauses
        // and counts.
        return moving_objects;
    }

    public void NoticeDamaged(bool isDamaged)
    {
        foreach (GameObject g in moving_objects)
        {
            if (!g.name.Equals("Matan(Clone)"))
            {
                g.SendMessage("Pause", true);
            }
        }

        text_mode.text = "MARIO";
    }

    public float GetMaxPositionX()
    {
        // Row j sits at x = j - 24, so with 200 rows the last column is at 175 and this returns
        // 174.5, half a unit to its left.
        return o_lines.Count - 25 - 0.5f;
    }

    public void NoticeDrop()
    {
        aM.Drop();
    }

    public void NoticeEndOfDrop()
    {
    }

    // 風呂
    public void NoticeApproachBath()
    {
        isApproachingBath = true;

        aM.VolumeDown();
    }

    public void NoticeGoAwayFromBath()
    {
        isApproachingBath = false;

        aM.VolumeUp();
    }

    public void NoticeTookABath()
    {
        isApproachingBath = false;

        aM.VolumeReset();
    }

    public void NoticeGoToUnderground()
    {
        world = "UNDERGROUND";

        aM.GoToUnderground();
        // FixedUpdate now waits GO_TO_UNDERGROUND_TIME before moving the camera and spawning the
        // player.
        isGoToUnderground = true;

        // matanを 0.5f ずつワープに移動させる
        foreach (GameObject o in moving_objects)
        {
            if (o.name.Equals("Matan(Clone)"))
            {
                // The player is sent toward the pipe's warp position, while every other registered
                // object is paused.
                o.SendMessage("PauseForWarp", toUndergroundDokan_sc.GetWarpPosition());
            }
            else
            {
                o.SendMessage("Pause", true);
            }
        }
    }

    public void NoticeGoToOverWorld()
    {
        world = "OVERWORLD";

        aM.GoToOverWorld();
        // FixedUpdate then times the camera move at 2 s and the respawn at 3.8 s.
        isGoToOverWorld = true;

        // matanを 0.5f ずつワープに移動させる
        foreach (GameObject o in moving_objects)
        {
            if (o.name.Equals("Matan(Clone)"))
            {
                o.SendMessage("PauseForWarp", chikaDokan_sc.GetWarpPosition());
            }
            else
            {
                o.SendMessage("Pause", true);
            }
        }
    }

    public Transform GetFromChikaDokan()
    {
        return f.GetFromChikaDokan();
    }

    public Vector2 GetClearPoleSetPosition_LeftVer()
    {
        return clearPoleSetPosition_LeftVer;
    }

    public void NoticeClear()
    {
        // Makes FixedUpdate hold the Home scene for CLEAR_TIME (30 s), unless
        // NoticeMatanEnterIntoMatan or NoticeEndOfHappyBirthdayAnimation releases it first.
        isClear = true;

        foreach (GameObject g in moving_objects)
        {
            if (!g.name.Equals("Matan(Clone)"))
            {
                g.SendMessage("Pause", true);
            }
        }

        aM.Clear();

        loadScene = SceneManager.LoadSceneAsync("Home");
        loadScene.allowSceneActivation = false;
        isLoading = true;
        // Cleared here so the 30 s wait counts from this call.
        loadDelay = 0;
    }

    public void NoticeGetNice(int nextCount)
    {
        // Values of 100 or more are shown in full.
        if (nextCount < 10)
        {
            text_nice.text = "×0" + nextCount;
        }
        else
        {
            text_nice.text = "×" + nextCount;
        }
    }

    public void GameStart()
    {
        aM.OverWorldStart();
        isPlaying = true;
        // Called from Start, so this adds only the first frame's deltaTime and display_time starts
        // at 400.
        game_time += Time.deltaTime;
        display_time = (int)Mathf.Floor(GAME_TIME - game_time + 1);
        string count = "×";
        if (Matan.niceCount < 10)
        {
            count = count + "0" + Matan.niceCount;
        }
        else
        {
            count = count + Matan.niceCount;
        }
        text_nice.text = count;
    }

    public void TimeOver()
    {
        isPlaying = false;

        // The player is told first; NoticeMiss then pauses the rest and starts the miss timer.
        matan_sc.TimeOver();
        NoticeMiss(true);
    }

    public void NoticeHappyBirthday()
    {
        // From now on FixedUpdate hands each step to happyBirthdayManager, so the scene-loading
        // timers stop counting.
        isHappyBirthday = true;

        happyBirthdayManager = new HappyBirthdayManager(this, true);

        aM.Reset();

        text_mode.enabled = false;
        text_score.enabled = false;
        image_nice.enabled = false;
        text_nice.enabled = false;
        text_world_title.enabled = false;
        text_world.enabled = false;
        text_time_title.enabled = false;
        text_time.enabled = false;
        text_years_number.enabled = true;
        text_years.enabled = true;
        text_happyBirthDay.enabled = true;
        image_baroon.enabled = true;
    }

    public void NoticeMatanEnterIntoMatan()
    {
        // Needs a load already started, as by NoticeClear; loadScene is null before any load
        // begins.
        loadScene.allowSceneActivation = true;
    }

    public void PaperAnimation()
    {
        // Acts as gravity: vY starts at 5000 and loses 5000 per second, so the papers rise for
        // about 1 s, roughly 2500 units, then fall. A first 0.02 s call moves them up by 98.
        happyBirthday_vY -= 5000 * Time.deltaTime;
        float deltaY = happyBirthday_vY * Time.deltaTime;
        // The left paper drifts right and the right paper drifts left, each at 2000 units per
        // second.
        left_paper_rt.localPosition += new Vector3(HAPPYBIRTHDAY_PAPER_SPEED_X * Time.deltaTime, deltaY, 0); // 紙吹雪
        right_paper_rt.localPosition += new Vector3(-HAPPYBIRTHDAY_PAPER_SPEED_X * Time.deltaTime, deltaY, 0); // 紙吹雪
    }

    public void NoticeEndOfHappyBirthdayAnimation()
    {
        loadScene.allowSceneActivation = true;
    }
}
