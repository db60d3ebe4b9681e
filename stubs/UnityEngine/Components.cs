// Stand-in for the Unity engine: bodies, colliders, contacts, sprites, sound, animation, cameras and UI.
// Nothing is drawn or heard; each keeps the state the scripts set and read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The physics step moves the body by velocity x deltaTime; no contacts are detected.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
    }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
    }
    public class PolygonCollider2D : Collider2D { }
    public class CircleCollider2D : Collider2D { }

    /// <summary>gameObject is the other collider's rigidbody object, else the collider's own.</summary>
    public class Collision2D
    {
        public GameObject gameObject { get; }
        public Collision2D(GameObject gameObject) { this.gameObject = gameObject; }
    }

    /// <summary>A blank sprite of 1 x 1 unit unless the start gives another size.</summary>
    public class Sprite : Object
    {
        internal Vector2 size = new Vector2(1, 1);
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public int sortingOrder { get; set; }
        /// <summary>Sprite size times the object's scale.</summary>
        public Bounds bounds
        {
            get
            {
                Vector2 s = sprite == null ? Vector2.zero : sprite.size;
                Vector3 scale = transform.lossyScale;
                return new Bounds(new Vector3(s.x * scale.x, s.y * scale.y, 0));
            }
        }
    }

    /// <summary>A clip of length 0 unless set otherwise: it ends at the next frame.</summary>
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    /// <summary>isPlaying while a clip plays: a looping Play until Stop, else for the clip's length and at least
    /// until the next frame.</summary>
    public class AudioSource : Behaviour
    {
        private bool looping;
        private int until;
        internal AudioClip last;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public bool isPlaying => looping || Engine.FrameCount < until;

        public void Play()
        {
            if (clip == null) return;
            last = clip;
            looping = loop;
            until = End(clip);
        }
        public void PlayOneShot(AudioClip c)
        {
            if (c == null) return;
            last = c;
            until = Math.Max(until, End(c));
        }
        public void Stop()
        {
            looping = false;
            until = 0;
        }
        private static int End(AudioClip c) => Engine.FrameCount + Math.Max(1, (int)Math.Ceiling(c.length / Time.deltaTime));
    }

    /// <summary>Records its parameters; plays nothing.</summary>
    public class Animator : Behaviour
    {
        private Dictionary<string, object> parameters;
        private Dictionary<string, object> P => parameters ??= new Dictionary<string, object>();

        public float speed { get; set; } = 1;
        public void SetBool(string name, bool value) => P[name] = value;
        public void SetFloat(string name, float value) => P[name] = value;
        public void SetTrigger(string name) => P[name] = true;
        public bool GetBool(string name) => P.GetValueOrDefault(name) is bool b && b;
    }

    public class Camera : Behaviour
    {
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Color backgroundColor { get; set; }
    }

    /// <summary>A fixed window.</summary>
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public class Canvas : Behaviour
    {
        public int sortingLayerID { get; set; }
    }

    public static class SortingLayer
    {
        public static int NameToID(string name) => name == "Default" ? 0 : name.GetHashCode();
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }
    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }
    public class Image : Graphic { }
}
