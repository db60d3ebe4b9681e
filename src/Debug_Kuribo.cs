/*
 * Moves the BoxCollider2D so its bottom edge stays at local y -0.5 whatever its height, then logs
 * a running count of fixed steps.
 */
using UnityEngine;

public class Debug_Kuribo : MonoBehaviour
{
    SpriteRenderer sp;
    BoxCollider2D cl;
    int frameCount;

    // Start is called before the first frame update
    void Start()
    {
        sp = GetComponent<SpriteRenderer>();
        cl = GetComponent<BoxCollider2D>();

        // For size.y 0.6 the offset is -0.2, so the bottom is -0.2 - 0.3 = -0.5.
        cl.offset = new Vector2(0, -0.5f + cl.size.y / 2);
    }

    void FixedUpdate()
    {
        frameCount++;
        Debug.Log(frameCount + "");
    }
}
