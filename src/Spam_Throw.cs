/*
 * Moves a thrown, spinning object that travels sideways at a fixed speed, falls under capped
 * gravity and bounces back up each time it lands. An enemy or a wall hit moves it to layer 22,
 * swaps in an effect sprite and removes it once its sound ends; the bottom border or leaving the
 * play area removes it at once. A low step on the ground is stepped over instead of counting as a
 * wall. Each FixedUpdate samples position and vertical speed before Move, and OnCollisionEnter2D
 * compares that speed with the velocity after contact. Initialize must run first.
 */
using UnityEngine;

public class Spam_Throw : MonoBehaviour
{
    private float VY0 = 8;
    private float VX = 17;
    private float G = -100;
    private float pX, pY, vY;
    private float dir;
    private int WALLCOUNT = 6;
    private Rigidbody2D rb;

    private bool isFlyng = true;

    private bool isTouchWall = false;

    private float ROTATE_SPEED = 600;
    private AudioSource aS;
    private Transform tr;
    private SpriteRenderer sp;

    private GameManager gameManager;

    private float DESPWN_OFFSET = 0.227f;

    private int LAYER_PERFECT_GHOST = 22;

    private GameObject matan;

    private bool isPausing;

    /// <summary>
    /// Ticks since a hit. The hit sets it to 1 and each tick adds 1, so the sprite turns clear
    /// after five more ticks.
    /// </summary>
    private int touchWallCount;

    private AudioClip se_dokan;
    private AudioClip se_renga;

    private Vector2 vCash;
    private void Start()
    {        
    }

    private void FixedUpdate()
    {
        if (isPausing)
        {
            rb.velocity = Vector2.zero;
            return;
        }

        if (isTouchWall)
        {
            touchWallCount++;
            if (WALLCOUNT <= touchWallCount)
            {
                sp.color = Color.clear;
            }
            // TouchEnemy starts no sound, so an enemy hit is removed as soon as the AudioSource is
            // silent. A wall hit waits for its one-shot to finish.
            if (!aS.isPlaying)
            {
                gameManager.NoticeDestroyed(gameObject);   
                Destroy(gameObject);
            }
            return;
        }

        pX = rb.position.x;
        pY = rb.position.y;
        vY = rb.velocity.y;

        CheckInsideArea();

        Move();
        Rotation();
    }

    public void Initialize(Vector2 mouthPosition, GameObject matan)
    {
        rb = GetComponent<Rigidbody2D>();
        this.matan = matan;
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        aS = GetComponent<AudioSource>();
        tr = GetComponent<Transform>();
        sp = GetComponent<SpriteRenderer>();

        se_dokan = Resources.Load<AudioClip>("Sounds/SEs/Spam_Dokan");
        se_renga = Resources.Load<AudioClip>("Sounds/SEs/Spam_Renga");

        gameManager.RegistMovingObject(gameObject);

        // 方向を調整
        if (mouthPosition.x < matan.GetComponent<Rigidbody2D>().position.x)
        {
            // A mouth left of matan's body throws to the left and mirrors the sprite.
            dir = -1;
            sp.flipX = true;
        }
        else
        {
            dir = 1;
        }

        // 速度のセット
        rb.position = mouthPosition;
        // Starts falling at the full 8 units per second.
        rb.velocity = new Vector2(dir * VX, -VY0);
    }

    public void Move()
    {
        if (isFlyng)
        {
            // Gravity is -100 units/s². With a 0.02 s step the vertical speed drops by 2 per tick,
            // clamped at -8.
            float vy = vY + G * Time.deltaTime;
            if (vy < -VY0)
            {
                vy = -VY0;
            }
            rb.velocity = new Vector2(dir*VX, vy);
            vY = rb.velocity.y;
        }
        else
        {
            // The tick after landing relaunches at +8 upward, which makes the bounce.
            rb.velocity = new Vector2(dir * VX, VY0);
            isFlyng = true;
        }
    }

    void OnCollisionEnter2D(Collision2D c)
    {
        GameObject other = c.gameObject;
        if (other.tag.Equals("Enemy"))
        {
            TouchEnemy();
            return;
        }
        if (other.tag.Equals("BottomBorder"))
        {
            TouchBottomBorder();
            return;
        }
        // vY is the speed Move set this tick. If it was downward and the contact left it at zero
        // or upward, the object has landed.
        if ((vY < 0) && (0 <= rb.velocity.y))
        {
            isFlyng = false;
        }
        // A contact that changed the horizontal speed was a side hit, either a wall or a step.
        if (VX*dir != rb.velocity.x)
        {
            CheckVX(other);
        }
    }

    public void TouchEnemy()
    {
        gameObject.layer = LAYER_PERFECT_GHOST;
        rb.velocity = Vector2.zero;
        sp.sprite = Resources.Load<Sprite>("Images/Hanabi_Middle");
        isTouchWall = true;
        touchWallCount++;
    }

    public void TouchBottomBorder()
    {
        gameManager.NoticeDestroyed(gameObject);
        Destroy(gameObject);
    }

    public void TripingOverGround()
    {
        // Steps one move forward from the position sampled this tick, keeping the height, with
        // vertical speed 0.
        Vector2 p = new Vector2(pX+dir*VX*Time.deltaTime, pY);
        Vector2 v = new Vector2(dir*VX, 0);
        rb.velocity = v;
        tr.position = p;
    }

    public void TouchWall(GameObject o)
    {
        gameObject.layer = LAYER_PERFECT_GHOST;
        rb.velocity = Vector2.zero;
        // Nudges the effect 0.227 units further in the travel direction.
        tr.position += new Vector3(dir*DESPWN_OFFSET, 0, 0);
        sp.sprite = Resources.Load<Sprite>("Images/Hanabi_Middle");
        // Names are compared with the "(Clone)" suffix that instantiated prefabs carry.
        if (o.name.Equals("Dokan(Clone)") || o.name.Equals("KataiBlock(Clone)"))
        {
            aS.clip = se_dokan;
        }
        else
        {
            aS.clip = se_renga;
        }
        aS.PlayOneShot(aS.clip);
        isTouchWall = true;
        touchWallCount++;
    }

    public void Rotation()
    {
        tr.Rotate(0, 0, -dir * ROTATE_SPEED * Time.deltaTime);
    }

    public void CheckInsideArea()
    {
        if (!gameManager.CheckInsideArea(tr))
        {
            gameManager.NoticeDestroyed(gameObject);
            Destroy(gameObject);
            return;
        }
    }

    public void CheckVX(GameObject o)
    {
        // floorX is the cell of the left edge; leftEdgeInCell is how far into that cell it lies,
        // from 0 up to just under 1.
        float floorX = Mathf.Floor(rb.position.x - sp.bounds.size.x / 2);
        float leftEdgeInCell = rb.position.x - sp.bounds.size.x / 2 - floorX;
        if (!isFlyng)
        {
            // Only while grounded. Example: x 3.4 and width 0.5 give a left edge of 3.15, cell 3
            // and a fraction of 0.15 ≤ 0.5, so cell 4 is searched at the centre of the cell under
            // the bottom edge. If that cell is empty the hit counts as tripping, otherwise as a
            // wall.
            if (((0.5f < leftEdgeInCell) && gameManager.SearchObject(floorX, Mathf.Floor(rb.position.y - sp.bounds.size.y / 2) + 0.5f) == null) ||
            ((leftEdgeInCell <= 0.5f) && gameManager.SearchObject(floorX + 1, Mathf.Floor(rb.position.y - sp.bounds.size.y / 2) + 0.5f) == null))
            {
                TripingOverGround();
                return;
            }
        }           

        TouchWall(o);
    }

    public void Pause(bool isPause)
    {
        isPausing = true;
        // The velocity is saved for Restart, and FixedUpdate keeps it at zero while paused.
        vCash = rb.velocity;
        rb.velocity = Vector2.zero;
    }
    public void Restart(bool isRestart)
    {
        isPausing = false;
        rb.velocity = vCash;
    }
}
