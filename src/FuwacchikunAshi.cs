/*
 * A contact sensor for its parent Fuwacchikun. Trigger callbacks set flags during a physics step,
 * IsFlyng turns them into an airborne verdict, and the parent clears them after each step.
 */
using UnityEngine;

public class FuwacchikunAshi : MonoBehaviour {
    private GameObject fuwacchikun;
    private Rigidbody2D fuwacchikun_rb;
    private Fuwacchikun fuwacchikun_sc;
    private bool isEnter, isStay, isExit;
    private void Start () {
        fuwacchikun = GetComponent<Transform> ().parent.gameObject;
        fuwacchikun_rb = fuwacchikun.GetComponent<Rigidbody2D> ();
        fuwacchikun_sc = fuwacchikun.GetComponent<Fuwacchikun> ();
    }
    private void FixedUpdate () {
    }
    private void OnTriggerEnter2D(Collider2D c){
        isEnter = true;
    }
    private void OnTriggerStay2D(Collider2D c){
        isStay = true;
    }
    private void OnTriggerExit2D(Collider2D c){
        isExit = true;
    }
    public void StatusUpdate () {
        IsFlyng();
    }
    public bool IsFlyng () {
        // Rising never counts as airborne. Otherwise the parent is airborne only when no trigger
        // entered or stayed since the last reset.
        if ( 0 < fuwacchikun_rb.velocity.y ) {
            return false;
        }
        if ( !isEnter && !isStay ) {
            return true;
        }
        return false;
    }
    public void ResetFlagsPerFixedUpdate () {
        isEnter = isStay = isExit = false;
    }
}
