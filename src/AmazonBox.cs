/*
 * A box that rises slowly out of its spawn point and then becomes a solid item that disappears
 * when the player touches it. Initialize must run before the first FixedUpdate, because Start
 * fetches nothing and the transform, renderer and GameManager references are only set there. The
 * box registers itself with GameManager on Initialize and reports back to it just before it is
 * destroyed.
 */
using UnityEngine;

public class AmazonBox : MonoBehaviour {
    private Transform tr;
    private GameManager gameManager;
    private SpriteRenderer sp;
    private void Start () {
    }
    private float SPAWN_VY = 0.8f;
    private float G = -100;
    private int LAYER_ITEM = 11;
    private float GROUNDING_OFFSET = 0.5f;
    public bool isSpawning = true;
    public bool isPausing;
    private Vector2 spawnP;
    private void FixedUpdate(){
        if (isPausing) {
            return;
        }
        if (isSpawning) {
            SpawnAnimation();
            return;
        }
    }
    public void Initialize(Vector3 position){
        tr = GetComponent<Transform> ();
        tr.position = position;
        gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
        sp = GetComponent<SpriteRenderer> ();
        gameManager.RegistMovingObject (gameObject);

        spawnP = position;
        tr.position = position;
    }
    public void SpawnAnimation () {
        // The box rises until y reaches spawnP.y + 1 (0.5 plus GROUNDING_OFFSET). For example,
        // with spawnP.y 2, y 2.99 and a 0.02 step, dy is 0.016, which would pass 3, so dy is
        // clamped to 0.01 and the box moves to the item layer with sortingOrder 1.
        if(isSpawning && tr.position.y < spawnP.y + 0.5f + GROUNDING_OFFSET){
            float dy = SPAWN_VY * Time.deltaTime;
            if (spawnP.y + 0.5f + GROUNDING_OFFSET < tr.position.y + dy) {
                dy = spawnP.y + 0.5f + GROUNDING_OFFSET - tr.position.y;
                gameObject.layer = LAYER_ITEM;
                isSpawning = false;
                sp.sortingOrder = 1;
            }
            tr.position += new Vector3(0, dy ,0);
        }
    }
    private void OnCollisionEnter2D(Collision2D c) {
        Debug.Log("AmazonBox#enter");
        //プレイヤーにぶつかった時
        if (c.gameObject.tag == "Player") {
            TouchPlayer();
        }
    }
    public void TouchPlayer(){
        gameManager.NoticeDestroyed (gameObject);
        Destroy (gameObject);
    }
    public void Pause(bool isPause){
        if(isPause){
            isPausing = true;
            return;
        }
        Restart(true);
    }
    public void Restart(bool isRestart){
        isPausing = false;
    }
    
}
