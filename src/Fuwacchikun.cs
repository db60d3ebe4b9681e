/*
 * A walking item whose child FuwacchikunAshi reports ground contact. After rising out of its spawn
 * point it walks at constant speed, falls with capped gravity when the child touches nothing,
 * turns around when stopped, and is removed on touching the player or the bottom border. Each
 * physics step reads the child's status, moves, then clears the child's flags so the next step
 * sees only new contacts. Initialize must run before the first FixedUpdate, which logs through tr
 * and uses rb.
 */
using UnityEngine;

public class Fuwacchikun : MonoBehaviour {
    private Transform tr;
    private Rigidbody2D rb;
    private GameManager gameManager;
    private FuwacchikunAshi ashi_sc;
    private SpriteRenderer sp;
    private Animator an;
    private float SPAWN_VY = 0.8f;
    private int LAYER_ITEM = 11;
    private float GROUNDING_OFFSET = 0.442122f;
    private float WALK_SPEED = 2.5f;
    private float FREE_FALL_SPEED = 13.5f;
    private float G = -100;
    private float ANIMATION_SPEED = 0.8f;
    public bool isSpawning = true;
    public bool isFlyng;
    public bool isPausing;
    private Vector2 spawnP;
    public Vector2 p, v;
    private void Start () {
    }
    private void FixedUpdate () {
        Debug.Log("Fuwacchikun#FixedUpdate:(tr.po.x, tr.po.y)=(" + tr.position.x + ", " + tr.position.y + ")");
        p = rb.position;
        if (isPausing) {
            rb.velocity = Vector2.zero;
            return;
        }
        if (isSpawning) {
            Debug.Log("Fuwacchikun#FixedUpdate:SpawnAnimation");
            SpawnAnimation();
            return;
        }
        UpdateStatus ();
        Move ();
        // The flags are cleared after Move so the trigger callbacks before the next step start
        // from false. Without this the item would never count as airborne again.
        ashi_sc.ResetFlagsPerFixedUpdate();
    }
    public void Initialize(Vector3 position){
        Debug.Log("Fuwacchikun#Initialize:spawnP = " + position);
        tr = GetComponent<Transform>();
        rb = GetComponent<Rigidbody2D>();
        gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
        ashi_sc = tr.Find("FuwacchikunAshi").GetComponent<FuwacchikunAshi> ();
        sp = GetComponent<SpriteRenderer> ();
        an = GetComponent<Animator> ();
        gameManager.RegistMovingObject (gameObject);

        spawnP = position;
        tr.position = position;

        p = position;
    }
    public void Initialize(float x, float y){
        Vector3 pos = new Vector3(x, y, 0);
        Initialize(pos);
    }
    public void UpdateStatus () {
        isFlyng = ashi_sc.IsFlyng();
    }
    public void Move () {
        if (isFlyng) {
            FreeFall();
        }
        // A sideways speed of exactly zero means the walk was stopped, so the item turns around.
        if( rb.velocity.x == 0f ){
            Turn();
        }
        v = rb.velocity;
    }
    public void FreeFall() {
        // Gravity of -100 per second is capped at -13.5. For example, vy -12 with a 0.02 step
        // gives -14, which is clamped to -13.5.
        float vy = rb.velocity.y + G * Time.deltaTime;
        if (vy < -FREE_FALL_SPEED) {
            vy = -FREE_FALL_SPEED;
        }
        rb.velocity = new Vector2(rb.velocity.x, vy);
    }
    public void SpawnAnimation () {
        isSpawning = true;
        // The target is spawnP.y + 0.942122. On reaching it, both the body and the child move to
        // the item layer and walking starts rightward at 2.5.
        if(isSpawning && rb.position.y < spawnP.y + 0.5f + GROUNDING_OFFSET){
            float py = p.y + SPAWN_VY * Time.deltaTime;
            if (spawnP.y + 0.5f + GROUNDING_OFFSET < py) {
                py = spawnP.y + 0.5f + GROUNDING_OFFSET;
                gameObject.layer = LAYER_ITEM;
                ashi_sc.gameObject.layer = LAYER_ITEM;
                isSpawning = false;
                sp.sortingOrder = 1;
                v = new Vector2(WALK_SPEED, 0);
                rb.velocity = v;
                an.SetBool("IsMovingX", true);
            }
            tr.position = new Vector2(p.x, py);
        }
    }
    private void OnCollisionEnter2D(Collision2D c) {
        GameObject target = c.gameObject;
        if (target.tag == "Player") {
            TouchPlayer();
            return;
        }
        if (target.tag.Equals("BottomBorder")) {
            TouchBottomBorder();
            return;
        }
        // For other contacts, a changed sideways speed or upward motion signals a bump. If the
        // item is still moving sideways at 0.1 or more, or is rising, it is treated as catching on
        // ground; otherwise it turns.
        if(v.x != rb.velocity.x || 0 < rb.velocity.y){
            if ( 0.1f <= Mathf.Abs(rb.velocity.x) || 0 < rb.velocity.y) {
                TripingOverGround();
            }else {// 奴なら、ほぼ壁にぶつかったという事で。。。
                Turn();
            }
        }
    }
    public void TripingOverGround() {
        // The direction is the sign of the last stored v.x. The body is pushed one step of walking
        // distance forward with vertical speed zeroed, so it keeps walking over the edge.
        float dir = v.x / Mathf.Abs(v.x);
        Vector2 newPosition = new Vector2(p.x + dir * WALK_SPEED * Time.deltaTime, p.y);
        Vector2 newVelocity = new Vector2(dir * WALK_SPEED, 0);
        rb.velocity = newVelocity;
        tr.position = newPosition;
    }
    public void Turn(){
        // The sprite flip follows the previous direction (flipX when it was leftward), while the
        // new velocity is its opposite at walk speed.
        float dir = v.x / Mathf.Abs(v.x);
        if ( dir < 0 ) {
            sp.flipX = true;
        } else {
            sp.flipX = false;
        }
        rb.velocity = new Vector2(-dir * WALK_SPEED, 0f);
    }
    public void TouchPlayer(){
        gameManager.NoticeDestroyed (gameObject);
        Destroy (gameObject);
    }
    private Tools.PauseDatasForFuwacchikun pd;
    public void Pause(bool isPause){
        if(isPause){
            isPausing = true;
            // The snapshot taken here is what Restart restores, so Pause(true) must come before
            // any Restart call.
            pd = new Tools.PauseDatasForFuwacchikun(this);
            an.speed = 0f;
            rb.velocity = Vector2.zero;
            return;
        }
        Restart(true);
    }
    public void Restart(bool isRestart){
        isPausing = false;
        isSpawning = pd.isSpawning;
        isFlyng = pd.isFlyng;
        v = pd.v;
        p = pd.p;
        rb.velocity = pd.rb_velocity;
        an.speed = ANIMATION_SPEED;
    }
    public void TouchBottomBorder(){
        gameManager.NoticeDestroyed (gameObject);
        Destroy (gameObject);
    }

}
