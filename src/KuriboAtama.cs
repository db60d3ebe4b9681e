/*
 * Head sensor for the enemy: when the player's stomp collider enters this trigger and that player
 * is not marked isDrop, it tells the parent Kuribo it was stomped.
 */
using UnityEngine;

public class KuriboAtama : MonoBehaviour
{
    private Kuribo kuribo_sc;

    // Start is called before the first frame update
    void Start()
    {
        this.kuribo_sc = this.GetComponent<Transform>().parent.gameObject.GetComponent<Kuribo>();
    }

    void FixedUpdate()
    {
    }

    private void OnTriggerEnter2D(Collider2D c) {
        Debug.Log("KuriboAtama#Enter:name=" + c.gameObject.name);
        // The isDrop case is handled by Kuribo.TouchPlayer instead, which knocks the enemy away.
        if (c.gameObject.name.Equals("Matan_For_TreadingOn") && !c.gameObject.transform.parent.gameObject.GetComponent<Matan>().isDrop) {
            this.kuribo_sc.TreadedOn();
        }
    }
    private void OnTriggerStay2D(Collider2D c) {
    }
    private void OnTriggerExit2D(Collider2D c) {
    }
}
