/*
 * Makes an object rise slowly out of its spawn point until it sits 0.95 units higher, then raises
 * its sorting order and stays there. It registers with the GameManager and removes itself when the
 * player touches it. Initialize must run before the first FixedUpdate, which reads the Transform
 * that Initialize sets.
 */
using UnityEngine;

public class Spam : MonoBehaviour
{
    private float GROUNDING_OFFSET = 0.45f;
    private float SPAWN_VY = 0.8f;

    private Transform tr;

    private GameManager gameManager;

    private bool isSpawning = true;
    private Vector3 spawnP;

    private Vector2 p;

    private bool isPausing = false;

    private void Start()
    {
    }

    private void FixedUpdate()
    {
        // p is refreshed every tick, even while paused, so SpawnAnimation always steps from the
        // current position.
        p = new Vector2(tr.position.x, tr.position.y);
      
        if (isSpawning&& !isPausing)
        {
            SpawnAnimation();
        }
    }

    public void Initialize (Vector3 position)
    {
        tr = GetComponent<Transform>();

        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        gameManager.RegistMovingObject(gameObject);

        spawnP = position;
        tr.position = position;
    }

    public void SpawnAnimation()
    {
        // The target is spawnP.y + 0.5 + 0.45 = spawnP.y + 0.95. At 0.8 units per second the rise
        // takes about 1.2 s.
        if (tr.position.y < spawnP.y + 0.5f + GROUNDING_OFFSET)
        {
            float y = p.y + SPAWN_VY*Time.deltaTime;
            if (spawnP.y + 0.5f + GROUNDING_OFFSET < y)
            {
                y = spawnP.y + 0.5f + GROUNDING_OFFSET;
                isSpawning = false;
                // Drawn at order 1 only once fully risen.
                GetComponent<SpriteRenderer>().sortingOrder = 1;
            }
            tr.position = new Vector2(p.x, y);
        }
    }

    void OnCollisionEnter2D(Collision2D c)
    {
        GameObject other = c.gameObject;
        switch (other.tag)
        {
            case ("Player"):
                // The GameManager is told before Destroy, while the object is still valid.
                gameManager.NoticeDestroyed(gameObject);
                Destroy(gameObject);
                break;
            
            default:
                break;
        }
    }
    public void Pause(bool isPause)
    {
        isPausing = true;
    }
    public void Restart(bool isRestart)
    {
        isPausing = false;
    }
}
