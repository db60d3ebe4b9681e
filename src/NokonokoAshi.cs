/*
 * Foot sensor for the parent Nokonoko. Trigger callbacks set the enter, stay and exit flags, and
 * its own FixedUpdate clears them each step. IsFlyng reports airborne when the parent is not
 * rising and nothing has entered or stayed since the last clear. isExit is recorded but not read.
 */
using UnityEngine;

//  足場判定用オブジェクト派生クラス
//  ノコノコと同じ速さで移動する
public class NokonokoAshi : MonoBehaviour
{
    private Vector2 KORA_OFFSET;
    
    private GameObject nokonoko;
    private Rigidbody2D nokonoko_rb;

    private bool isEnter;
    private bool isStay;
    private bool isExit;

    private Nokonoko nokonoko_sc;

    // Start is called before the first frame update
    void Start() {

        nokonoko = GetComponent<Transform>().parent.gameObject;
        nokonoko_rb = nokonoko.GetComponent<Rigidbody2D>();
        nokonoko_sc = nokonoko.GetComponent<Nokonoko>();

        this.KORA_OFFSET = new Vector2(0, -0.45f);

    }

    void FixedUpdate()
    {
        ResetFlagsPerFixedUpdate();
    }

    private void OnTriggerEnter2D(Collider2D c) {
        this.isEnter = true;
    }

    private void OnTriggerStay2D(Collider2D c) {
        this.isStay = true;
    }

    private void OnTriggerExit2D(Collider2D c) {
        this.isExit = true;

    }

    public void StatusUpdate() {
        IsFlyng();
    }

    public bool IsFlyng() {
        // While the parent rises it is not reported airborne, so FreeFall is skipped then unless
        // isSpam forces it.
        if(0 < nokonoko_rb.velocity.y) {
            return false;
        }

        if(this.isEnter == false && this.isStay == false) {
            return true;
        }
        return false;
    }

    public void ResetFlagsPerFixedUpdate() {
        this.isEnter = this.isStay = this.isExit = false;
    }

    public void Kora(bool isKora) {
        // Shell mode lowers the foot box to offset (0, -0.45).
        GetComponent<BoxCollider2D>().offset = this.KORA_OFFSET;
    }
}
