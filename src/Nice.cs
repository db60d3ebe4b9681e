/*
 * Runs a collectible item in one of two ways. After Initialize(Vector3) it pops up from 1.5 units
 * above the given point: each FixedUpdate moves it through SpawnAnimation, it hangs a few steps at
 * the peak, and on falling back it reports itself to GameManager and is destroyed. After
 * Initialize(Vector2, "ALREADY") it sits still on the item layer. A player touching it calls
 * Matan.GetNice and destroys it half a second later. Pause stops all of this until Restart.
 */
using UnityEngine;

public class Nice : MonoBehaviour
{
    private const float VY = 15.0f;
    private const float UP_A = -40.0f;
    private const float DOWN_A = -100.0f;
    private const int FLYNG_IDLE_COUNT = 3;
    private Vector3 SPAWN_POSITION_OFFSET;
    private const int LAYER_ITEM = 11;
    private const int LAYER_PERFECT_GHOST = 22;
    private const float DESTROY_TIME = 0.5f;

    private Transform tr;
    private CircleCollider2D cl;

    private GameManager gameManager;
    private Vector3 spawn_position;
    private float vY;

    private Sprite sprite_yellow;

    private int frameCount;
    private string mode;
    private float touched_time;
    private bool isSpawning;
    private bool isPausing;
    private bool isFlyng;
    private bool isTouched;

    // Start is called before the first frame update
    void Start() {
        Debug.Log("nice#start");
    }

    void FixedUpdate()
    {
        if(this.isPausing) {
            return;
        }

        // While isFlyng is set the peak is held: frameCount counts steps and clears the flag on
        // the third. It is not reset, because a spawn has only one peak.
        if (this.isSpawning == true && this.isPausing == false && this.isFlyng == false) {
            SpawnAnimation();
        } else if (this.isSpawning == true && this.isPausing == false && this.isFlyng) {
            frameCount++;
            if(FLYNG_IDLE_COUNT == frameCount) {
                this.isFlyng = false;
            }
        } else if (this.isTouched) {
            this.touched_time += Time.deltaTime;
            if (DESTROY_TIME < touched_time) {
                Destroy(gameObject);
            }
        }
    }

    //  初期化
    public void Initialize(Vector3 position) {
        Debug.Log("nice#initialize");
        this.tr = GetComponent<Transform>();
        this.SPAWN_POSITION_OFFSET = new Vector3(0.0f, 1.5f, 0.0f);
        this.gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        this.sprite_yellow = Resources.Load<Sprite>("Images/nice_yellow");
        this.mode = "SPAWN";
        this.cl = GetComponent<CircleCollider2D>();

        this.tr.position = position + SPAWN_POSITION_OFFSET;
        this.spawn_position = this.tr.position;
        gameObject.layer = LAYER_PERFECT_GHOST;

        this.GetComponent<CircleCollider2D>().isTrigger = true;

        this.GetComponent<SpriteRenderer>().sprite = sprite_yellow;

        // This first call only arms the motion (isSpawning, vY = 15, registration), and movement
        // starts in the next FixedUpdate.
        SpawnAnimation();
    }

    //  初期化
    public void Initialize(Vector2 p, string mode) {
        // Other modes do nothing. This path never sets isSpawning, so FixedUpdate stays idle until
        // a touch.
        if (mode == "ALREADY") {
            this.cl = GetComponent<CircleCollider2D>();
            this.cl.isTrigger = true;

            this.tr = GetComponent<Transform>();
            this.tr.position = p;

            this.gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

            this.mode = mode;

            gameObject.layer = LAYER_ITEM;

            this.sprite_yellow = Resources.Load<Sprite>("Images/nice_yellow");
        }
    }

    //  出現アニメーション
    //  (フレームごとに実行)
    public void SpawnAnimation() {
        Debug.Log("Nice#SpawnAnimation");
        // 初回
        if (this.isSpawning == false) {
            this.isSpawning = true;
            this.vY = VY;
            gameManager.RegistMovingObject(gameObject);
            return;
        }

        //  加速度を求める
        float a = 0;
        // Rising uses -40 and falling uses -100. From 15 the rise lasts 0.375 s and climbs about
        // 2.8 units, and the fall back takes about 0.24 s.
        if (0 < this.vY) {
            a = UP_A;
        } else {
            a = DOWN_A;
        }

        //  速度を計算する
        float v = this.vY + a * Time.deltaTime;

        //  上昇限界なら
        if (0 < this.vY && v <= 0) {
            // Instead of turning negative, the speed is held at 0 for the peak pause.
            this.vY = 0;
            this.isFlyng = true;
            return;
        }

        //  移動後のY座標を求める
        float newPosY = this.tr.position.y + v * Time.deltaTime;

        //  基準Y座標以下なら
        if( newPosY < this.spawn_position.y) {
            //  修正
            newPosY = this.spawn_position.y;
            // Reaching the start height ends the spawn: the object is snapped there, reported to
            // GameManager and destroyed.
            this.tr.position = new Vector3(this.tr.position.x, newPosY);

            this.isSpawning = false;

            gameManager.NoticeDestroyed(gameObject);
            Destroy(gameObject);
            return;
        }

        //  移動
        this.tr.position = new Vector3(this.tr.position.x, newPosY);

        //  速度設定
        this.vY = v;
    }

    private void OnTriggerEnter2D(Collider2D c) {
        string c_tag = c.gameObject.tag;
        if (c_tag == "Player") {
            TouchPlayer(c.gameObject);
        }
    }

    public void TouchPlayer(GameObject matan_karada) {
        matan_karada.transform.parent.gameObject.GetComponent<Matan>().GetNice();
        // Disabling the collider keeps further touches from crediting the player again before
        // destruction.
        this.cl.enabled = false;
        this.isTouched = true;
        this.GetComponent<SpriteRenderer>().sprite = sprite_yellow;
    }

    public void Pause(bool flag) {
        this.isPausing = true;
    }

    public void Restart(bool flag) {
        this.isPausing = false;
    }
}
