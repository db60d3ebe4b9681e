/*
 * Ground sensor on the enemy's feet: its trigger callbacks set contact flags, and its own
 * FixedUpdate clears them each step. Kuribo.UpdateStatus calls IsFlyng to learn whether the body
 * is airborne.
 */
using UnityEngine;

public class KuriboAshi : MonoBehaviour
{

    // Components
    private GameObject kuribo;
    private Rigidbody2D kuribo_rb;

    // スクリプト
    private Kuribo kuribo_sc;

    private bool isEnter;
    private bool isStay;
    private bool isExit;

    // Start is called before the first frame update
    void Start()
    {
        // The parent object must carry the Rigidbody2D and Kuribo components.
        this.kuribo = this.GetComponent<Transform>().parent.gameObject;
        this.kuribo_rb = kuribo.GetComponent<Rigidbody2D>();
        this.kuribo_sc = kuribo.GetComponent<Kuribo>();
    }

    void FixedUpdate() {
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
        // Rising counts as "not flying", so Kuribo's MoveY applies gravity through its
        // upward-velocity branch instead. Any trigger contact held since the last reset means
        // grounded.
        if (0 < this.kuribo_rb.velocity.y) {
            return false;
        }else if (this.isEnter || this.isStay) {
            return false;
        } else {
            return true;
        }
    }

    public void ResetFlagsPerFixedUpdate() {
        this.isEnter = this.isStay = this.isExit = false;
    }
}
