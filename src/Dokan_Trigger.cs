using UnityEngine;

/** 土管のワープトリガーオブジェクト */
public class Dokan_Trigger : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void FixedUpdate() {
        
    }

    void OnTriggerStay2D(Collider2D c) {
        // Forwards to the parent by method name, so the parent must define TriggerStay2D.
        gameObject.transform.parent.gameObject.SendMessage("TriggerStay2D", c); // 一時的処理
    }
}
