// Plain stand-in for the Unity engine: game objects with components and children, and Awake on
// AddComponent, as far as Plugin, the tests and the example use them.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour { }

    public sealed class GameObject
    {
        private readonly List<MonoBehaviour> _components = new List<MonoBehaviour>();
        private bool _active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
        }

        public string name { get; }
        public Transform transform { get; }

        public void SetActive(bool value) => _active = value;

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T();
            _components.Add(component);
            // Awake runs even on an inactive object, unlike Unity, which waits until it becomes
            // active.
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T GetComponentInChildren<T>(bool includeInactive) where T : class
        {
            if (!_active && !includeInactive) return null;
            foreach (MonoBehaviour component in _components)
                if (component is T found) return found;
            foreach (Transform child in transform.Children)
                if (child.gameObject.GetComponentInChildren<T>(includeInactive) is T found) return found;
            return null;
        }
    }

    public sealed class Transform
    {
        internal readonly List<Transform> Children = new List<Transform>();
        internal GameObject gameObject;

        /// <summary>
        /// Unlike Unity, an earlier parent keeps the child.
        /// </summary>
        public void SetParent(Transform parent) => parent.Children.Add(this);
    }
}
