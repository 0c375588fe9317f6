// Stands in for Unity's engine (UnityEngine): objects, components and the transform hierarchy,
// with only the members the game's scripts call. Not the real engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Clones a component onto a new GameObject, or any other object field by field.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var copy = (Object)original.MemberwiseClone();
            if (copy is Component c)
                new GameObject(c.gameObject.name + "(Clone)").Add(c);
            return (T)copy;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public readonly Transform transform;
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Add(new T());
        }

        internal Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            Host.Components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (var c in components)
                if (c is T t)
                    return t;
            return null;
        }

        internal IEnumerable<Component> Components => components;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine to its first yield now; the player loop resumes it later.
        /// </summary>
        public void StartCoroutine(System.Collections.IEnumerator routine)
        {
            Host.Run(new Host.Routine { Body = routine });
        }
    }

    /// <summary>
    /// Position and scale relative to a parent; no rotation.
    /// </summary>
    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var inParent = Vector3.Scale(p, localScale) + localPosition;
            return parent == null ? inParent : parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var inParent = (parent == null ? p : parent.InverseTransformPoint(p)) - localPosition;
            return new Vector3(inParent.x / localScale.x, inParent.y / localScale.y, inParent.z / localScale.z);
        }
    }
}
