/*
 * Head sensor for Nokonoko. A trigger from the object named Matan_For_TreadingOn flags a stomp and
 * calls the parent's TreadedOn. The parent clears the flag at the end of each of its FixedUpdates.
 */
using UnityEngine;

public class NokonokoAtama : MonoBehaviour
{
    private Vector2 KORA_OFFSET;

    private Nokonoko nokonoko_sc;

    public bool isTreadedOn;

    // Start is called before the first frame update
    void Start()
    {
        this.nokonoko_sc = GetComponent<Transform>().parent.gameObject.GetComponent<Nokonoko>();

        this.KORA_OFFSET = new Vector2(0, 0.21f);
    }

    void FixedUpdate()
    {
    }

    /// Playerのコライダーが接触した時の挙動
    private void OnTriggerEnter2D(Collider2D c) {
        if (c.gameObject.name.Equals("Matan_For_TreadingOn")) {
            isTreadedOn = true;
            this.nokonoko_sc.TreadedOn(c.gameObject);
        }
    }

    public void Kora(bool isKora) {
        GetComponent<BoxCollider2D>().offset = this.KORA_OFFSET;
    }

    public void ResetFlagsPerFixedUpdate() {
        this.isTreadedOn = false;
    }
}
