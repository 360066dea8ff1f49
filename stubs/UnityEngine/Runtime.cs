// Stand-in for Unity's runtime services: math types, Time, Input, Application, Debug, Resources, Camera,
// 2D physics components (stored values, no simulation), JsonUtility and coroutine waits.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 one { get { return new Vector3(1, 1, 1); } }
    public static Vector3 up { get { return new Vector3(0, 1, 0); } }
    public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
    public Vector3 normalized { get { float m = magnitude; return m > 0 ? this / m : zero; } }
    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator *(float d, Vector3 a) { return a * d; }
    public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
    public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white { get { return new Color(1, 1, 1); } }
}

public static class Mathf
{
    public static float Min(float a, float b) { return Math.Min(a, b); }
    public static float Max(float a, float b) { return Math.Max(a, b); }
}

public static class Time
{
    public static float timeScale = 1f;
    public static float deltaTime, time, unscaledDeltaTime;
}

public enum KeyCode { Escape }

/// <summary>The host sets keys and the pointer for the next frame; they are cleared after it.</summary>
public static class Input
{
    public static bool multiTouchEnabled = true;
    public static Vector3 mousePosition;
    internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
    internal static bool pointerDown, pointerUp;

    public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    public static bool GetMouseButtonDown(int button) { return button == 0 && pointerDown; }
    public static bool GetMouseButtonUp(int button) { return button == 0 && pointerUp; }

    public static void PressKey(KeyCode key) { keysDown.Add(key); }
    public static void Pointer(Vector3 position, bool down) { mousePosition = position; if (down) pointerDown = true; else pointerUp = true; }
}

public static class Application
{
    public static int targetFrameRate;
    public static string persistentDataPath = ".";
}

public static class Debug
{
    public static void Log(object message) { Console.WriteLine(message); }
}

/// <summary>Prefabs that the host registers by path; an unknown path gives a blank placeholder (missing art).</summary>
public static class Resources
{
    static readonly Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();

    public static void Register(string path, GameObject prefab)
    {
        SceneManagement.SceneManager.Forget(prefab);
        assets[path] = prefab;
    }

    public static T Load<T>(string path) where T : Object
    {
        if (!assets.ContainsKey(path)) assets[path] = new GameObject(path.Substring(path.LastIndexOf('/') + 1), false);
        return assets[path] as T;
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute { }

public class Camera
{
    public static Camera main = new Camera();
    public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
}

public class Collision2D
{
    public Collision2D(GameObject other) { gameObject = other; }
    public GameObject gameObject { get; private set; }
}

public class Rigidbody2D : Component
{
    public Vector3 velocity;
    public void AddForce(Vector3 force) { velocity = velocity + force; }
}

public class SpriteRenderer : Component
{
    public Color color = Color.white;
}

public static class JsonUtility
{
    /// <summary>Public fields only, as Unity serializes them; properties are left out.</summary>
    static readonly JsonSerializerOptions options = new JsonSerializerOptions
    {
        IncludeFields = true,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver
        {
            Modifiers = { info => { foreach (var p in info.Properties.Where(p => p.AttributeProvider is PropertyInfo).ToList()) info.Properties.Remove(p); } }
        }
    };
    public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
    public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
}

public class WaitForSeconds
{
    internal float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}
