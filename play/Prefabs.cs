// Stands for the prefabs of the Unity project: each under the name that the scripts load ("Prefabs/<name>"),
// with the tag, layer, components and children that the scripts look for, and the sprite sizes that
// placement depends on. Sprites are blank.
using System;
using UnityEngine;

public static class Prefabs
{
    /// <summary>
    /// Ground.Step holds the player up on blocks only while its object is on LAYER_PLAYER, so
    /// moving it to any other layer lets it fall through; LAYER_ENEMY is given to the two enemies
    /// and their sensors.
    /// </summary>
    public const int LAYER_PLAYER = 13, LAYER_ENEMY = 14;

    /// <summary>
    /// Engine.RegisterPrefab runs each builder at once and stores the result under the returned
    /// object's name. Builders that return the same name leave only the last one registered.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterPrefab(() =>
        {
            // The 1 x 1 sprite and the Rigidbody2D are what Ground reads: it takes position and
            // velocity from the body and the height from the sprite through Matan.
            GameObject m = Make("Matan", "Player", "Images/Mario_Idling", 1, 1, typeof(Rigidbody2D), typeof(AudioSource), typeof(Animator), typeof(Matan));
            m.layer = LAYER_PLAYER;
            // The body part is a solid box, because the trigger flag is false, and it is scaled to
            // 0.9375 of the height.
            Child(m, "MatanKarada", "Player", -0.5f, -0.5f, false, typeof(MatanKarada)).transform.localScale = new Vector3(1, 0.9375f, 1);
            // Ground.Step finds this foot sensor by the name MatanAshi and sends it the enter,
            // stay and exit contacts, so the name must stay as it is.
            Child(m, "MatanAshi", "Player", 0, -0.475f, true, typeof(MatanAshi));
            Child(m, "Matan_For_TreadingOn", "Player", 0, -0.5f, true, typeof(Matan_For_TreadingOn));
            // Child leaves new parts on the default layer, so this loop must run after all three
            // children exist to move each of them onto the player layer.
            foreach (Transform c in m.transform) c.gameObject.layer = LAYER_PLAYER;
            return m;
        });
        // Each Block gets a 1 x 1 sprite and a solid box; Ground.Step stands the player only on
        // blocks whose collider is not a trigger.
        Block("RengaBlock", "RengaBlock", "Images/RengaBlock", typeof(AudioSource), typeof(RengaBlock));
        Block("JimenBlock", "Map", "Images/JimenBlock", typeof(JimenBlock));
        Block("KataiBlock", "KataiBlock", "Images/KataiBlock", typeof(KataiBlock));
        Block("HatenaBlock", "HatenaBlock", "Images/HatenaBlock", typeof(AudioSource), typeof(HatenaBlock));
        Block("TenCoinBlock", "RengaBlock", "Images/RengaBlock", typeof(AudioSource), typeof(TenCoinBlock));
        Engine.RegisterPrefab(() =>
        {
            // Its collider is a trigger, so Ground never counts this block as ground under the
            // player.
            GameObject g = Make("KakushiHatenaBlock", "HatenaBlock", "Images/HatenaBlock", 1, 1, typeof(PolygonCollider2D), typeof(AudioSource), typeof(KakushiHatenaBlock));
            g.GetComponent<PolygonCollider2D>().isTrigger = true;
            return g;
        });
        // RegisterPrefab calls each builder during this loop, so each one uses the name of its own
        // pass.
        foreach (string name in new[] { "Dokan", "ChikaDokan" })
            Engine.RegisterPrefab(() =>
            {
                GameObject g = Make(name, "Map", "Images/" + name, 2, 2, typeof(BoxCollider2D), typeof(Dokan));
                // The box is widened to match the 2 x 2 sprite, since a BoxCollider2D starts at 1
                // x 1.
                g.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
                Child(g, "Dokan_Trigger", "Map", -1, 0, true, typeof(Dokan_Trigger));
                return g;
            });
        // Trigger finds the collider with GetComponent, so Make must have added the BoxCollider2D
        // first.
        Engine.RegisterPrefab(() => Trigger(Make("Bath", "Untagged", "Images/Bath", 2, 1, typeof(BoxCollider2D), typeof(AudioSource), typeof(Bath))));
        Engine.RegisterPrefab(() => Make("Pole", "Untagged", "Images/Pole", 1, 10, typeof(BoxCollider2D), typeof(Pole)));
        Engine.RegisterPrefab(() => Make("Hata", "Untagged", "Images/Hata", 1, 1, typeof(Hata)));
        Engine.RegisterPrefab(() => Make("Shiro", "Untagged", "Images/Shiro", 5, 5, typeof(Shiro)));
        Engine.RegisterPrefab(() => Make("Shiro_Hata", "Untagged", "Images/Shiro_Hata", 1, 1, typeof(Shiro_Hata)));
        Engine.RegisterPrefab(() => Make("Ranmaru", "Untagged", "Images/Ranmaru", 1, 2, typeof(Animator), typeof(Ranmaru)));
        Engine.RegisterPrefab(() =>
        {
            GameObject k = Make("Kuribo", "Enemy", "Images/Kuribo", 1, 1, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Animator), typeof(AudioSource), typeof(Kuribo));
            k.layer = LAYER_ENEMY;
            // The box becomes 0.9 wide and about 0.4 tall, and its centre sits 0.3 below the
            // object's centre.
            Collider(k, 0.9f, 0.4005086f, -0.3f);
            // Outside Prefabs/, Resources gives a blank clip cached by path and named after the
            // last segment, here fumitsuke.
            k.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sounds/SEs/fumitsuke");
            // The layer is set on the returned child because Child does not set one.
            Child(k, "KuriboAshi", "Untagged", 0, -0.5f, true, typeof(KuriboAshi)).layer = LAYER_ENEMY;
            Child(k, "KuriboAtama", "Enemy_Atama", 0, -0.1f, true, typeof(KuriboAtama)).layer = LAYER_ENEMY;
            return k;
        });
        Engine.RegisterPrefab(() =>
        {
            GameObject n = Make("Nokonoko", "Enemy", "Images/Nokonoko", 1, 1.5f, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Animator), typeof(AudioSource), typeof(Nokonoko));
            n.layer = LAYER_ENEMY;
            Collider(n, 0.8f, 0.7567508f, -0.3f);
            // The feet sensor sits at -0.75, which is half of the 1.5 sprite height, so it is at
            // the sprite's bottom edge.
            Child(n, "NokonokoAshi", "Untagged", 0, -0.75f, true, typeof(NokonokoAshi)).layer = LAYER_ENEMY;
            Child(n, "NokonokoAtama", "Enemy_Atama", 0, 0.1f, true, typeof(NokonokoAtama)).layer = LAYER_ENEMY;
            return n;
        });
        Scenery("Yama", 5, 2, typeof(Yama));
        // This loop registers six prefabs, such as Kumo_Left and Kusa_Right.
        foreach (string side in new[] { "Left", "Center", "Right" })
        {
            Scenery("Kumo_" + side, 1, 2, typeof(Kumo));
            Scenery("Kusa_" + side, 1, 1, typeof(Kusa));
        }
        Scenery("Moyashi", 1, 2, typeof(Moyashi));
        Scenery("Menu_Title", 8, 4, typeof(MenuTitle));
        Engine.RegisterPrefab(() => Make("Nice", "Item", "Images/Nice", 1, 1, typeof(CircleCollider2D), typeof(Nice)));
        Engine.RegisterPrefab(() =>
        {
            // With a null sprite, Make adds no SpriteRenderer; the fragments draw only through
            // their four corner parts.
            GameObject f = Make("Renga_Fragments", "Untagged", null, 0, 0, typeof(Renga_Fragments));
            foreach (string corner in new[] { "TopLeft", "TopRight", "BottomLeft", "BottomRight" })
                Child(f, corner, "Untagged", 0, 0, false).AddComponent<SpriteRenderer>().sprite = Engine.Sprite("Images/Renga_Fragment", 0.5f, 0.5f);
            return f;
        });
        Engine.RegisterPrefab(() => Make("Spam_Throw", "MarioAttack", "Images/Spam_Throw", 0.5f, 0.5f, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(AudioSource), typeof(Spam_Throw)));
        Engine.RegisterPrefab(() => Make("Spam", "Item", "Images/Spam", 1, 1, typeof(BoxCollider2D), typeof(Spam)));
        Engine.RegisterPrefab(() => Make("Amazon_Box", "Item", "Images/Amazon_Box", 1, 1, typeof(BoxCollider2D), typeof(AmazonBox)));
        Engine.RegisterPrefab(() => Make("Drop", "Item", "Images/Drop", 1, 1, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Animator), typeof(Drop)));
        Engine.RegisterPrefab(() =>
        {
            GameObject f = Make("Fuwacchikun", "Item", "Images/Fuwacchikun", 1, 1, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Animator), typeof(Fuwacchikun));
            Child(f, "FuwacchikunAshi", "Untagged", 0, -0.5f, true, typeof(FuwacchikunAshi));
            return f;
        });
    }

    /// <summary>An object with a blank sprite of the given size (none when sprite is null) and the components.</summary>
    public static GameObject Make(string name, string tag, string sprite, float width, float height, params Type[] components)
    {
        GameObject g = new GameObject(name, components) { tag = tag };
        // SpriteRenderer.bounds is the sprite size times the scale, so these sizes decide
        // placement. Ground takes a block's top as y plus half the height: a 1 x 1 block at y 3
        // tops out at 3.5.
        if (sprite != null) g.AddComponent<SpriteRenderer>().sprite = Engine.Sprite(sprite, width, height);
        return g;
    }

    private static void Block(string name, string tag, string sprite, params Type[] components)
    {
        // Make is handed the same components array each time this builder runs.
        Engine.RegisterPrefab(() => Make(name, tag, sprite, 1, 1, components).WithCollider());
    }

    private static void Scenery(string name, float width, float height, Type script)
    {
        Engine.RegisterPrefab(() => Make(name, "Untagged", "Images/" + name, width, height, script));
    }

    private static GameObject WithCollider(this GameObject g)
    {
        // The default 1 x 1 box fits the block sprites and is solid.
        g.AddComponent<BoxCollider2D>();
        return g;
    }

    private static GameObject Trigger(GameObject g)
    {
        g.GetComponent<Collider2D>().isTrigger = true;
        return g;
    }

    private static void Collider(GameObject g, float width, float height, float offsetY)
    {
        BoxCollider2D c = g.GetComponent<BoxCollider2D>();
        c.size = new Vector2(width, height);
        // Only y is offset, so the box stays centred horizontally.
        c.offset = new Vector2(0, offsetY);
    }

    /// <summary>A child sensor or part: a box collider (a trigger when asked) unless it is a bare part.</summary>
    private static GameObject Child(GameObject parent, string name, string tag, float x, float y, bool trigger, params Type[] components)
    {
        GameObject c = new GameObject(name, components) { tag = tag };
        c.transform.parent = parent.transform;
        c.transform.localPosition = new Vector3(x, y, 0);
        // A bare part, one with no components, gets no collider. Any other part gets a 1 x 1 box
        // whose trigger flag follows the argument.
        if (components.Length > 0) c.AddComponent<BoxCollider2D>().isTrigger = trigger;
        return c;
    }
}
