// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and RectTransform. Lifetime, messages and frames are run by Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name = "";

        public virtual string name { get => _name; set => _name = value; }
        internal virtual bool IsAlive => !destroyed;

        /// <summary>A destroyed object equals null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || !b.IsAlive;
            if (b is null) return !a.IsAlive;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && o.IsAlive;
        /// <summary>
        /// Equals compares references only, so a destroyed object does not equal null here, unlike
        /// Unity, whose Equals treats a destroyed object as null the way == does.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static GameObject Instantiate(GameObject original) => Engine.Clone(original, null);
        public static GameObject Instantiate(GameObject original, Transform parent) => Engine.Clone(original, parent);
        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target) => Engine.KeepOnLoad(target);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true, isAsset, keepOnLoad;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.objects.Add(this);
            AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (Type type in components.Where(t => t != typeof(RectTransform) && t != typeof(Transform)))
                AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        internal bool IsAsset => isAsset || (!(transform.parent is null) && transform.parent.gameObject.IsAsset);
        internal bool InScene => !destroyed && !IsAsset && activeInHierarchy;

        /// <summary>
        /// Any string is accepted here, unlike Unity, which reports an error for a tag that is not
        /// defined.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            activeSelfValue = value;
            if (value) Engine.AwakeTree(this);
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObjectValue = this;
            components.Add(component);
            Engine.InitSerializedFields(component);
            if (component is MonoBehaviour behaviour) Engine.behaviours.Add(behaviour);
            Engine.AwakeTree(this);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Inactive objects are searched too, unlike Unity, whose GetComponentInParent without
        /// includeInactive skips components on inactive game objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; !(t is null); t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>Components of this object and of its active descendants.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            void Walk(GameObject go)
            {
                if (!go.activeSelf) return;
                found.AddRange(go.components.OfType<T>());
                foreach (Transform child in go.transform.children) Walk(child.gameObject);
            }
            Walk(this);
            return found.ToArray();
        }

        public void SendMessageUpwards(string methodName, object value)
        {
            for (Transform t = transform; !(t is null); t = t.parent)
                Engine.SendMessage(t.gameObject, methodName, value);
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            Engine.SendMessage(this, methodName, parameter);
            foreach (Transform child in transform.children.ToList()) child.gameObject.BroadcastMessage(methodName, parameter);
        }

        /// <summary>The first active scene object with that name.</summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.InScene);
        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws
        /// UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag && o.InScene).ToArray();
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
    }

    public class Component : Object
    {
        internal GameObject gameObjectValue;

        internal override bool IsAlive => !destroyed && !gameObjectValue.destroyed;
        public GameObject gameObject => gameObjectValue;
        public Transform transform => gameObjectValue.transform;
        public override string name { get => gameObjectValue.name; set => gameObjectValue.name = value; }
        public string tag { get => gameObjectValue.tag; set => gameObjectValue.tag = value; }

        public T GetComponent<T>() => gameObjectValue.GetComponent<T>();
        public T GetComponentInParent<T>() => gameObjectValue.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>() => gameObjectValue.GetComponentsInChildren<T>();
        public void SendMessageUpwards(string methodName, object value) => gameObjectValue.SendMessageUpwards(methodName, value);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>Runs the routine until its first yield now, then on later frames. Refused on an inactive object, as in Unity.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Engine.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine routine in Engine.coroutines.Where(c => c.owner == this)) routine.done = true;
        }

        /// <summary>Calls the named method after that much scaled time.</summary>
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentValue;
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>Setting the parent keeps the world position, rotation and scale, as in Unity.</summary>
        public Transform parent { get => parentValue; set => SetParent(value); }

        public void SetParent(Transform newParent)
        {
            if (ReferenceEquals(newParent, parentValue)) return;
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            parentValue?.children.Remove(this);
            parentValue = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
            Vector3 parentScale = newParent is null ? Vector3.one : newParent.lossyScale;
            localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            if (!(newParent is null) && newParent.gameObject.activeInHierarchy) Engine.AwakeTree(gameObject);
        }

        static float Divide(float a, float b) => b == 0 ? a : a / b;

        /// <summary>Puts this transform under a parent keeping its local values (Instantiate with a parent).</summary>
        internal void Attach(Transform newParent)
        {
            parentValue?.children.Remove(this);
            parentValue = newParent;
            newParent.children.Add(this);
        }

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list here, unlike
        /// Unity, which throws UnityException.
        /// </summary>
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// A transform with no parent gives 0 here, unlike Unity, which gives its index among the
        /// scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => parentValue is null ? 0 : parentValue.children.IndexOf(this);

        public Vector3 position
        {
            get => parentValue is null ? localPosition : parentValue.TransformPoint(localPosition);
            set => localPosition = parentValue is null ? value : parentValue.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentValue is null ? localRotation : parentValue.rotation * localRotation;
            set => localRotation = parentValue is null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentValue is null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 up => rotation * Vector3.up;

        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentValue is null ? inParent : parentValue.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parentValue is null ? point : parentValue.InverseTransformPoint(point);
            Vector3 local = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, anchoredPosition;
    }
}
