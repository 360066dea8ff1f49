// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, MonoBehaviour, Transform).
// Not an engine: objects live in a list that SceneManagement.SceneManager steps frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool destroyed;

    /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
    public static bool operator ==(Object a, Object b)
    {
        bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
        return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) { return !(a == b); }
    public override bool Equals(object other) { return ReferenceEquals(this, other); }
    public override int GetHashCode() { return base.GetHashCode(); }

    public static void Destroy(Object obj, float t = 0f) { SceneManager.Destroy(obj, t); }

    public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null, false); }

    /// <summary>Copies a GameObject with its children and components; references inside the copy point at the copy.</summary>
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
    {
        var map = new Dictionary<Object, Object>();
        GameObject copy = Copy((original as GameObject) ?? ((Component)(object)original).gameObject, map);
        foreach (var c in map.Values.OfType<Component>()) Remap(c, map);
        if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
        copy.Activate();
        return (T)map[original];
    }

    static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
    {
        var go = new GameObject(source.name + (map.Count == 0 ? "(Clone)" : ""), false) { active = source.active };
        go.components.Clear();
        map[source] = go;
        foreach (var c in source.components)
        {
            var clone = (Component)c.MemberwiseClone();
            clone.gameObject = go;
            clone.OnCloned();
            map[c] = clone;
            if (c is Transform) { go.transform = (Transform)clone; go.transform.children = new List<Transform>(); go.transform.parent = null; }
            go.components.Add(clone);
        }
        foreach (var child in source.transform.children) Copy(child.gameObject, map).transform.SetParent(go.transform, false);
        SceneManager.objects.Add(go);
        return go;
    }

    static void Remap(Component c, Dictionary<Object, Object> map)
    {
        for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.GetValue(c) is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
                else if (f.GetValue(c) is Object[] a)
                {
                    var b = (Object[])a.Clone();
                    for (int i = 0; i < b.Length; i++) if (b[i] != null && map.TryGetValue(b[i], out var m)) b[i] = m;
                    f.SetValue(c, b);
                }
            }
    }
}

public class GameObject : Object
{
    internal List<Component> components = new List<Component>();
    internal bool active = true;
    public Transform transform;

    public GameObject(string name) : this(name, true) { }

    internal GameObject(string name, bool live)
    {
        this.name = name;
        transform = new RectTransform { gameObject = this };
        components.Add(transform);
        if (live) SceneManager.objects.Add(this);
    }

    public bool activeSelf { get { return active; } }
    public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

    public void SetActive(bool value)
    {
        if (active == value) return;
        bool was = activeInHierarchy;
        active = value;
        if (activeInHierarchy && !was) Activate();
    }

    /// <summary>Awake (once) and OnEnable for every behaviour below this object that is now active, as Unity does.</summary>
    internal void Activate()
    {
        if (!activeInHierarchy || destroyed) return;
        foreach (var b in Behaviours().ToList())
        {
            if (!b.awoken) { b.awoken = true; SceneManager.Send(b, "Awake"); }
            if (b.enabled && b.gameObject.activeInHierarchy) SceneManager.Send(b, "OnEnable");
        }
    }

    IEnumerable<Behaviour> Behaviours()
    {
        foreach (var c in components.OfType<Behaviour>()) yield return c;
        foreach (var child in transform.children.ToList())
            if (child.gameObject.active) foreach (var b in child.gameObject.Behaviours()) yield return b;
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        if (c is Behaviour b && activeInHierarchy && SceneManager.objects.Contains(this))
        {
            b.awoken = true;
            SceneManager.Send(b, "Awake");
            SceneManager.Send(b, "OnEnable");
        }
        return c;
    }

    public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

    public T GetComponentInChildren<T>()
    {
        T found = GetComponent<T>();
        foreach (var child in transform.children)
            if (found == null) found = child.gameObject.GetComponentInChildren<T>();
        return found;
    }

    /// <summary>The first active live object of that name.</summary>
    public static GameObject Find(string name)
    {
        return SceneManager.objects.FirstOrDefault(o => o.name == name && !o.destroyed && o.activeInHierarchy);
    }

    public void SendMessage(string methodName, object value)
    {
        foreach (var c in components.OfType<MonoBehaviour>().ToList()) SceneManager.Send(c, methodName, value);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }
    public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
    internal virtual void OnCloned() { }
}

public class Behaviour : Component
{
    public bool enabled = true;
    internal bool awoken, started;
    internal override void OnCloned() { awoken = started = false; }
}

public class Coroutine
{
    internal IEnumerator routine;
    internal MonoBehaviour owner;
    internal float waitUntil;
}

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var c = new Coroutine { routine = routine, owner = this };
        if (SceneManager.Step(c)) SceneManager.coroutines.Add(c);
        return c;
    }

    public void StopCoroutine(Coroutine routine) { SceneManager.coroutines.Remove(routine); }
}

public class Transform : Component, IEnumerable
{
    internal List<Transform> children = new List<Transform>();
    public Transform parent { get; internal set; }
    public Vector3 localPosition;
    public Vector3 localScale = Vector3.one;
    public Vector3 localEulerAngles;

    public Vector3 position
    {
        get { return parent == null ? localPosition : parent.position + localPosition; }
        set { localPosition = parent == null ? value : value - parent.position; }
    }

    public int childCount { get { return children.Count; } }
    public Transform GetChild(int index) { return children[index]; }
    public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

    public void SetParent(Transform p) { SetParent(p, true); }

    public void SetParent(Transform p, bool worldPositionStays)
    {
        Vector3 world = position;
        bool was = gameObject.activeInHierarchy;
        if (parent != null) parent.children.Remove(this);
        parent = p;
        if (p != null) p.children.Add(this);
        if (worldPositionStays) position = world;
        if (!was) gameObject.Activate();
    }
}

public class RectTransform : Transform
{
    public enum Axis { Horizontal, Vertical }
    public Vector3 sizeDelta;

    public void SetSizeWithCurrentAnchors(Axis axis, float size)
    {
        if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
    }
}
