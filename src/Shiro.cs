/*
 * Moves a character straight up until its world y reaches 5, then stops it there. Initialize must
 * run first, because it fetches the Transform that Animation moves.
 */
using UnityEngine;

public class Shiro : MonoBehaviour
{
    private float SPAWN_TIME = -1;  // default: -1
    private float VY = 5;  // default: 5

    private float spawn_time;

    private Transform tr;

    private bool isSpawn = false;

    private void Start()
    {
    }

    private void FixedUpdate()
    {
        if (isSpawn)
        {
            Animation();
        }
    }

    public void Initialize(float x, float y)
    {
        tr = GetComponent<Transform>();
        tr.position = new Vector3(x, y);
    }

    public void Spawn(float time)
    {
        SPAWN_TIME = time;
        // The speed is chosen so that 5 units take the given time; for example 5 / 0.2 = 25 units
        // per second.
        VY = 5.0f / SPAWN_TIME;
        isSpawn = true;
    }

    public void Spawn()
    {
        isSpawn = true;
    }

    public void Animation()
    {
        float y = tr.position.y + VY*Time.deltaTime;
        if (5 < y)
        {
            y = 5.0f;
            isSpawn = false;
        }
        tr.position = new Vector2(tr.position.x, y);
    }
}
