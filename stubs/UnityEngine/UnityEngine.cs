// A plain stand-in for Unity's engine: only what the scripts in src/ and the example's host part use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object converts to false and compares equal to null.
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original)
        {
            var copy = new GameObject(original.name + "(Clone)") { active = original.active };
            copy.transform.position = original.transform.position;
            // Unlike Unity, which clones the whole hierarchy and points references between the
            // cloned parts at the copies, this copies only the object's own components member by
            // member, so their fields still refer to whatever the original's did.
            original.components.ForEach(c => copy.Add(c.Copy()));
            return copy;
        }

        // Takes effect at the end of the frame.
        public static void Destroy(GameObject obj) => Engine.destroys.Add(obj);
    }

    public sealed class GameObject : Object
    {
        /// <summary>
        /// The transform is kept out of this list, so GetComponent&lt;Transform&gt;() gives null
        /// here, unlike Unity.
        /// </summary>
        internal readonly List<Component> components = new();
        internal bool active = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;
        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public class Transform : Component
    {
        /// <summary>
        /// Unlike Unity, position is a plain field and does not follow the parent's position.
        /// </summary>
        public Vector3 position;
        public Transform parent;
        /// <summary>
        /// This is a fixed value, unlike Unity, where right follows the transform's rotation.
        /// </summary>
        public Vector3 right => new Vector3(1, 0, 0);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 right => new Vector2(1, 0);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        // Set by the host: the methods that each "State" value's clip calls by name, as animation events.
        public Dictionary<int, string[]> clips = new();
        internal int? clip;
        internal int clipFrame;
        Dictionary<string, float> values = new();

        public void SetFloat(string name, float value) => values[name] = value;

        public void SetInteger(string name, int value)
        {
            values[name] = value;
            if (name == "State")
            {
                clip = value;
                clipFrame = Engine.frame;
            }
        }

        internal override Component Copy()
        {
            var copy = (Animator)base.Copy();
            copy.values = new(values);
            return copy;
        }
    }

    public class Collider2D : Behaviour
    {
        // Set by the host: the width and height of the box around the object's position.
        public Vector2 size = new Vector2(1, 1);
    }

    public static class Time
    {
        public static float timeScale = 1;
        internal static float step;
        public static float deltaTime => step * timeScale;
    }

    /// <summary>
    /// Only Escape exists here, while Unity's KeyCode has a value for each key.
    /// </summary>
    public enum KeyCode { Escape }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new(), down = new();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        // Called by the host: the key goes down in the next frame.
        public static void Press(KeyCode key) => pressed.Add(key);

        internal static void NextFrame()
        {
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
        }
    }

    public static class Random
    {
        static readonly System.Random random = new();
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    // Kept in memory, and written by Save to a file in the working folder that a later run reads back.
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.txt";
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        static Dictionary<string, string> prefs;
        static Dictionary<string, string> Prefs => prefs ??= File.Exists(FileName)
            ? File.ReadAllLines(FileName).Select(l => l.Split('=')).ToDictionary(p => p[0], p => p[1])
            : new();

        public static void SetInt(string key, int value) => Prefs[key] = value.ToString(Invariant);
        public static void SetFloat(string key, float value) => Prefs[key] = value.ToString(Invariant);
        public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out var v) ? int.Parse(v, Invariant) : defaultValue;
        public static float GetFloat(string key, float defaultValue) => Prefs.TryGetValue(key, out var v) ? float.Parse(v, Invariant) : defaultValue;
        public static void Save() => File.WriteAllLines(FileName, Prefs.Select(p => p.Key + "=" + p.Value));

        public static void DeleteAll()
        {
            Prefs.Clear();
            File.Delete(FileName);
        }
    }
}
