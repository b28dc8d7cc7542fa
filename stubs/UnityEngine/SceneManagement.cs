// A plain stand-in for Unity's scene loading and frame loop; the host registers how each scene is built.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // As in Unity, the scene changes at the end of the frame.
        public static void LoadScene(string sceneName) => Engine.nextScene = sceneName;
    }
}

namespace UnityEngine
{
    // The host's side: the scenes by name, the objects of the current one, and the frame.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new(), destroys = new();
        static readonly HashSet<(Collider2D, Collider2D)> touching = new();
        static readonly Dictionary<string, Action> scenes = new();
        internal static string nextScene;
        internal static int frame;

        public static string scene { get; private set; }
        public static List<GameObject> Active => objects.Where(o => o.activeInHierarchy).ToList();

        public static void Register(string name, Action build) => scenes[name] = build;

        // Takes a prefab out of the scene: only its copies run.
        public static GameObject Template(GameObject template)
        {
            objects.Remove(template);
            return template;
        }

        public static void Load(string name)
        {
            objects.ForEach(Kill);
            objects.Clear();
            destroys.Clear();
            touching.Clear();
            nextScene = null;
            scene = name;
            scenes[name]();
        }

        public static void Frame(float step)
        {
            frame++;
            Time.step = step;
            Input.NextFrame();
            // Unlike Unity, which runs no Update on a disabled behaviour, this calls Start and
            // Update on every MonoBehaviour of an active object, whatever its enabled field holds.
            foreach (var behaviour in Components<MonoBehaviour>())
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
                Call(behaviour, "Update");
            }
            foreach (var animator in Components<Animator>().Where(a => a.clip != null && a.clipFrame < frame))
            {
                // Unlike Unity, where animation events fire at set times within a clip, all of a
                // clip's methods run together in the first frame after the State was set.
                var names = animator.clips.GetValueOrDefault(animator.clip.Value, new string[0]);
                animator.clip = null;
                Array.ForEach(names, name => Send(animator.gameObject, name));
            }
            var colliders = Components<Collider2D>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    if (!a.enabled || !b.enabled || !Overlap(a, b))
                    {
                        touching.Remove((a, b));
                    }
                    else if (touching.Add((a, b)))
                    {
                        // Unlike Unity, no Rigidbody2D is needed here, and only enter messages are
                        // sent.
                        Send(a.gameObject, "OnTriggerEnter2D", b);
                        Send(b.gameObject, "OnTriggerEnter2D", a);
                    }
                }
            }
            destroys.ForEach(o => { Kill(o); objects.Remove(o); });
            destroys.Clear();
            if (nextScene != null)
            {
                Load(nextScene);
            }
        }

        static List<T> Components<T>() => Active.SelectMany(o => o.components).OfType<T>().ToList();

        static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector3 p = a.transform.position, q = b.transform.position;
            return Math.Abs(p.x - q.x) * 2 < a.size.x + b.size.x && Math.Abs(p.y - q.y) * 2 < a.size.y + b.size.y;
        }

        // Calls a method by name on every behaviour of the object, private or public, as Unity does.
        static void Send(GameObject target, string method, params object[] args) =>
            target.components.OfType<MonoBehaviour>().ToList().ForEach(b => Call(b, method, args));

        static void Call(MonoBehaviour behaviour, string method, params object[] args) =>
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, args);

        static void Kill(GameObject o)
        {
            o.destroyed = true;
            o.components.ForEach(c => c.destroyed = true);
        }
    }
}
