/*
 * A bouncing item that rises out of its spawn point, then hops sideways at a fixed speed, reverses
 * when blocked and bounces on landing. It is removed on touching the player or the bottom border.
 * Initialize must run before the first FixedUpdate, since spawning reads tr and spawnP set there.
 * Pause and Restart share vCash, so the velocity in effect at pausing is the one resumed.
 */
using UnityEngine;

public class Drop : MonoBehaviour {
    private Vector2 V;
    private Color32 COLOR_GRAY, COLOR_YELLOW;
    private float SPAWN_VY = 0.8f;
    private int LAYER_ITEM = 11;
    private float G = -30;
    private float BLINKING_SPEED = 0.8f;
    private float GROUNDING_OFFSET = 0.442122f;
    private float FREE_FALL_SPEED = 13.5f;
    public bool isSpawning = true, isPausing, isMoving;
    private Transform tr;
    private Rigidbody2D rb;
    private GameManager gameManager;
    private SpriteRenderer sp;
    private Animator an;
    private Vector2 spawnP;
    public Vector2 p, v;
    public int blink_switch_number;
    private Vector2 vCash;
    private void Start () {
        rb = GetComponent<Rigidbody2D> ();
        sp = GetComponent<SpriteRenderer> ();
        an = GetComponent<Animator> ();
        COLOR_GRAY = new Color32 (106, 106, 106, 255);
        COLOR_YELLOW = new Color32(248, 255, 96, 255);
    }
    private void FixedUpdate(){
        // p mirrors the body position each step, and SpawnAnimation reads it to advance y.
        p = rb.position;
        if (isPausing) {
            rb.velocity = Vector2.zero;
            return;
        }
        if (isSpawning) {
            SpawnAnimation();
            return;
        }
        if (isMoving) {
            BlinkAnimation();
        }
        Move();
    }
    public void Initialize(Vector3 position){
        Initialize(new Vector2(position.x, position.y));
    }
    public void Initialize(Vector2 position){
        gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
        gameManager.RegistMovingObject (gameObject);

        tr = GetComponent<Transform> ();
        // Both the placed position and the spawn reference sit 0.5 above the given point, so the
        // rise ends about 1.44 above it.
        tr.position = position + new Vector2(0, 0.5f);
        spawnP = position + new Vector2 (0, 0.5f);
        p = spawnP;

        // V holds the hop speeds: 4 sideways and 12 upward on each bounce.
        V = new Vector2 (4, 12);
    }
    public void SpawnAnimation () {
        if(isSpawning && rb.position.y < spawnP.y + 0.5f + GROUNDING_OFFSET){
            float py = p.y + SPAWN_VY * Time.deltaTime;
            if (spawnP.y + 0.5f + GROUNDING_OFFSET < py) {
                py = spawnP.y + 0.5f + GROUNDING_OFFSET;
                gameObject.layer = LAYER_ITEM;
                isSpawning = false;
                isMoving = true;
                sp.sortingOrder = 1;
                v = V;
                rb.velocity = v;
                an.SetBool("IsMoving", true);
            }
            tr.position = new Vector2(p.x, py);
        }
    }
    public void BlinkAnimation () {
        // blink_switch_number is public and only read here: 0 gives white, 1 gives yellow and any
        // other value gives gray.
        if(blink_switch_number == 0){
            sp.color = Color.white;
        }else if(blink_switch_number == 1){
            sp.color = COLOR_YELLOW;
        }else{
            sp.color = COLOR_GRAY;
        }
    }
    public void Move(){
        float vx = 0f, vy = 0f;
        // A sideways speed under 1 means the body was stopped, so the direction is flipped. The
        // sign comes from v.x / |v.x|, so v.x is expected to be nonzero, and either way the speed
        // is reset to V.x = 4.
        if ( Mathf.Abs(rb.velocity.x) < 1 ) {
            vx = -(v.x / Mathf.Abs(v.x)) * V.x ;
        }else{
            vx = (v.x / Mathf.Abs(v.x)) * V.x;
        }
        // If it was falling last step but is no longer moving down, it has landed and bounces back
        // up at 12. Otherwise gravity applies, for example 12 + (-30 * 0.02) = 11.4.
        if ( v.y < 0 && 0 <= rb.velocity.y) {
            vy = V.y;
        }else{
            vy = v.y + G * Time.deltaTime;
        }
        rb.velocity = new Vector2(vx, vy);
        v = rb.velocity;
    }
    public void Pause(bool isPause){
        if(isPause){
            isPausing = true;
            vCash = rb.velocity;
            an.speed = 0f;
            rb.velocity = Vector2.zero;
            return;
        }
        Restart(true);
    }
    public void Restart(bool isRestart){
        isPausing = false;
        rb.velocity = vCash;
        an.speed = BLINKING_SPEED;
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
    }
    public void TouchPlayer(){
        gameManager.NoticeDestroyed (gameObject);
        Destroy (gameObject);
    }
    public void TouchBottomBorder(){
        gameManager.NoticeDestroyed (gameObject);
        Destroy (gameObject);
    }
}
