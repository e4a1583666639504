// Stand-in for Unity's built-in components and assets (UnityEngine): renderers and materials, colliders and
// collisions, audio, animator state callbacks, curves and sprites. They hold their state; nothing is drawn,
// simulated or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Behaviour
    {
        public Material material;
        /// <summary>A box of the object's size around its position.</summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public bool useWorldSpace = true;
        public Color startColor = Color.white, endColor = Color.white;
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Shader shader;
        public Vector2 mainTextureOffset;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader?.name ?? "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            mainTextureOffset = source.mainTextureOffset;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color value) ? value : Color.white;
    }

    public class Collider : Behaviour { }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    public class MeshCollider : Collider { }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point) { this.point = point; }
        public Vector3 point { get; }
    }

    public class Collision
    {
        readonly ContactPoint contact;
        internal Collision(GameObject other, Vector3 point)
        {
            gameObject = other;
            contact = new ContactPoint(point);
        }

        /// <summary>The other object of the collision.</summary>
        public GameObject gameObject { get; }
        public ContactPoint GetContact(int index) => contact;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class Animator : Behaviour { }

    public struct AnimatorStateInfo { }

    /// <summary>Scripts on animator states; the animator calls them when a state is entered or left.</summary>
    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    [Serializable]
    public class AnimationCurve { }

    /// <summary>An image asset; here a blank placeholder known by its name.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }
}
