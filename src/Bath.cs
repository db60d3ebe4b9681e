/*
 * Watches how far the player is from the bath along x and tells GameManager when the player comes
 * within DISTANCE or moves back out, but only until the player has bathed. Initialize must run
 * first, because it finds the player, GameManager and the sound; until then FixedUpdate returns at
 * once. When the Player enters the trigger, the first entry marks the bath as taken, and every
 * entry plays the bath sound.
 */
using UnityEngine;

public class Bath : MonoBehaviour {

    private GameObject matan; // まあむ
    private Transform matan_tr;
    private Transform tr; // お風呂
    private GameManager gameManager;
    private AudioSource aS;
    private AudioClip se_bath;
    public bool isTookABath; // 風呂に浸かったか
    public bool isInArea; // 風呂の特殊領域にいるか
    private float DISTANCE = 10.0f;
    public bool isDive; // 潜っているか

    void Start() {
      
    }

    void FixedUpdate() {
        if (matan == null)
            return;
        // Example with DISTANCE 10 and the bath at x 0: the player at x 9.5 enters the area and at
        // x 10.5 leaves it. isInArea keeps each notice to one per crossing.
        if (!isTookABath && Mathf.Abs(tr.position.x - matan_tr.position.x) <= DISTANCE && !isInArea) {
            isInArea = true;
            gameManager.NoticeApproachBath();
        } else if (!isTookABath && isInArea && DISTANCE < Mathf.Abs(tr.position.x - matan_tr.position.x)) {
            isInArea = false;
            gameManager.NoticeGoAwayFromBath();
        } else if (isTookABath && isDive && !aS.isPlaying)
            isDive = false;
    }

    public void Initialize(float x, float y) {
        GetComponent<Transform>().position = new Vector3(x, y);
        matan = GameObject.Find("Matan(Clone)");
        matan_tr = matan.GetComponent<Transform>();
        tr = GetComponent<Transform>();
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        aS = GetComponent<AudioSource>();
        se_bath = Resources.Load<AudioClip>("Sounds/SEs/bath");
    }

    /** きちんと入ったのは初回だけとする */
    void OnTriggerEnter2D(Collider2D c) {
        Debug.Log("Bath#Enter:tag=" + c.gameObject.tag);
        if (c.gameObject.tag.Equals("Player")) {
            if (!isTookABath) {
                isTookABath = true;
                gameManager.NoticeTookABath();
            }
            aS.PlayOneShot(se_bath);
        }
    }
}
