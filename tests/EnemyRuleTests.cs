// Rules of the enemies that the stomp, the drop and the pauses rest on.
using UnityEngine;
using Xunit;

/// <summary>
/// Starts Play, walks the player near the Kuribo so that it wakes, and checks how enemies react to
/// the drop effect, to the power-up pause and to block contacts.
/// </summary>
public class EnemyRuleTests
{
    /// <summary>
    /// Starts Play and moves the player to x 9, where the Kuribo is awake, then returns its script.
    /// </summary>
    private static Kuribo Awake()
    {
        Game.Play();
        Game.MoveTo(9f);
        return Game.Enemy("Kuribo").GetComponent<Kuribo>();
    }

    [Fact]
    public void DroppingPlayerKnocksEnemiesAwayAndCannotStompThem()
    {
        Kuribo k = Awake();
        // While the drop effect lasts, a stomp does not flatten the Kuribo; a touch knocks it away
        // with its sprite flipped and velocity (3.1, 12), and the player takes no harm.
        Game.Player.GetDrop();
        Game.Stomp(k.gameObject);
        Assert.False(k.isTreadedOn);
        Game.Touch(k.gameObject);
        Assert.True(k.isIndirectDamaged);
        Assert.True(k.GetComponent<SpriteRenderer>().flipY);
        Assert.Equal(new Vector2(3.1f, 12f), k.GetComponent<Rigidbody2D>().velocity);
        Assert.False(Game.Player.isMissing || Game.Player.isDamaging);

        GameObject noko = Game.Enemy("Nokonoko");
        Game.MoveTo(17f);
        // Nokonoko stays in DEFAULT under the same stomp and gets the same knock-away velocity.
        Game.Stomp(noko);
        Assert.Equal("DEFAULT", noko.GetComponent<Nokonoko>().mode);
        Assert.Equal(new Vector2(3.1f, 12f), noko.GetComponent<Rigidbody2D>().velocity);
    }

    [Fact]
    public void PausedKuriboKeepsStillAndWalksOnAfterTheAnimation()
    {
        Kuribo k = Awake();
        Rigidbody2D rb = k.GetComponent<Rigidbody2D>();
        Game.Run(0.1f);
        Vector2 v = rb.velocity;
        // The power-up animation pauses the Kuribo: its position is the same 0.1 s apart.
        Game.Player.PowerUp("MATAN");
        Game.Run(0.1f);
        Vector3 p = k.transform.position;
        Game.Run(0.1f);
        Assert.Equal(p, k.transform.position);
        // After EndAnimation the horizontal speed measured before the pause comes back.
        Game.EndAnimation();
        Assert.Equal(v.x, rb.velocity.x);
    }

    [Fact]
    public void KuriboStepsOverALowEdgeButTurnsAtAWall()
    {
        Kuribo k = Awake();
        Rigidbody2D rb = k.GetComponent<Rigidbody2D>();
        GameObject block = Game.Manager.SearchObject(17.5f, -6f);
        Game.Run(0.1f);
        float x = rb.position.x;
        // Moving left with y speed 0.5 into the block at (17.5, -6): y is cleared, x becomes
        // -1.55, and one 0.02 s step moves it left by 1.55 × 0.02 = 0.031.
        rb.velocity = new Vector2(-1f, 0.5f);
        Engine.Contact("OnCollisionEnter2D", k.gameObject, block);
        Assert.Equal(new Vector2(-1.55f, 0), rb.velocity);
        Assert.Equal(x - 1.55f * 0.02f, rb.position.x, 0.001f);
        // With zero speed the same contact turns it to +1.55.
        rb.velocity = Vector2.zero;
        Engine.Contact("OnCollisionEnter2D", k.gameObject, block);
        Assert.Equal(1.55f, rb.velocity.x);

        // Fresh scene, the player is set at x 9 without walking, and up to ten 0.02 s frames run
        // until the Kuribo wakes; a zero-speed contact must still turn it right.
        Game.Play();
        k = Game.Enemy("Kuribo").GetComponent<Kuribo>();
        rb = k.GetComponent<Rigidbody2D>();
        block = Game.Manager.SearchObject(17.5f, -6f);
        Game.Player.rb.position = new Vector2(9f, Game.Player.rb.position.y);
        for (int i = 0; i < 10 && k.isSleeping; i++) Game.Run(0.02f);
        rb.velocity = Vector2.zero;
        Engine.Contact("OnCollisionEnter2D", k.gameObject, block);
        Assert.Equal(new Vector2(1.55f, 0), rb.velocity);
    }
}
