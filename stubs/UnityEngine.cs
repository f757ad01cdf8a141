// Plain stand-in for the Unity engine, which can't be had here: objects, their components and the
// transform tree, what copying and destroying them does, and the little maths and time read.
using System;
using System.Collections.Generic;
using System.Linq;
using Il2CppInterop.Runtime.InteropTypes;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661 // == compares as Unity's does; Equals stays reference equality
    public class Object : Il2CppObjectBase
    {
        private string _name;
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        /// <summary>A copy of a GameObject with its components and children, without a parent.</summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)((GameObject)(Object)original).Clone();

        /// <summary>Takes a GameObject out of its parent; from then on it, its components and children equal null.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                gameObject.transform.SetParent(null, false);
                gameObject.MarkDestroyed();
            }
            obj.destroyed = true;
        }

        public static bool operator ==(Object a, Object b)
            => ReferenceEquals(a, b) || (a is null ? b.destroyed : b is null ? a.destroyed : false);

        public static bool operator !=(Object a, Object b) => !(a == b);
    }
#pragma warning restore CS0660, CS0661

    public class GameObject : Object
    {
        private List<Component> _components = new();
        private bool _active = true;

        /// <summary>[host] A new object with a plain Transform.</summary>
        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        /// <summary>[host] Whether SetActive left it shown.</summary>
        public bool activeSelf => _active;

        public Transform transform => (Transform)_components[0];

        public void SetActive(bool value) => _active = value;

        public T GetComponent<T>() where T : Component => _components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : Component
        {
            T own = GetComponent<T>();
            if (own != null) return own;
            for (int i = 0; i < transform.childCount; i++)
            {
                T found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>[host] A Transform added replaces the object's transform, as a RectTransform does in Unity.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            if (component is Transform && _components.Count > 0) _components[0] = component;
            else _components.Add(component);
            return component;
        }

        internal GameObject Clone()
        {
            var copy = (GameObject)Copy();
            copy._components = _components.Select(c => (Component)c.Copy()).ToList();
            copy._components.ForEach(c => c.gameObject = copy);
            copy.transform.Detach();
            foreach (Transform child in transform.Children) child.gameObject.Clone().transform.SetParent(copy.transform, false);
            return copy;
        }

        internal void MarkDestroyed()
        {
            destroyed = true;
            foreach (Component component in _components) component.destroyed = true;
            foreach (Transform child in transform.Children) child.gameObject.MarkDestroyed();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }
    }

    public class Transform : Component
    {
        private List<Transform> _children = new();

        public Transform parent { get; private set; }

        public int childCount => _children.Count;

        public Vector3 localScale { get; set; } = Vector3.one;

        internal IEnumerable<Transform> Children => _children.ToList();

        public Transform GetChild(int index) => _children[index];

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            this.parent?._children.Remove(this);
            this.parent = parent;
            parent?._children.Add(this);
        }

        internal void Detach()
        {
            parent = null;
            _children = new List<Transform>();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new(0f, 0f);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public static Vector3 one => new() { x = 1f, y = 1f, z = 1f };
    }

    public static class Mathf
    {
        /// <summary>Equal but for float rounding: within a millionth of the larger value, or of 1.</summary>
        public static bool Approximately(float a, float b)
            => Math.Abs(a - b) <= 1e-6f * Math.Max(1f, Math.Max(Math.Abs(a), Math.Abs(b)));

        public static float Min(float a, float b) => a < b ? a : b;
    }

    public static class Time
    {
        /// <summary>Seconds since the start, not slowed by pausing; the host advances it as frames pass.</summary>
        public static float unscaledTime { get; set; }
    }
}
