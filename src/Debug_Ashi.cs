/*
 * Writes a log line every frame, on each 2D collision enter, stay and exit, and on each 2D trigger
 * entry, to trace this object's contacts.
 */
using UnityEngine;

public class Debug_Ashi : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        Debug.Log("ashi");
    }

    void OnCollisionEnter2D(Collision2D c)
    {
        Debug.Log("enter");
    }

    void OnCollisionStay2D(Collision2D c)
    {
        Debug.Log("stay");
    }

    void OnCollisionExit2D(Collision2D c)
    {
        Debug.Log("exit");
    }

    void OnTriggerEnter2D(Collider2D c)
    {
        Debug.Log("enter_trigger");
    }
}
