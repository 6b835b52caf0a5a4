// Stand-in for the game engine's runtime (UnityEngine): the frame loop and coroutines, time, screen,
// application paths, logging, resources, downloads, scenes and the attributes the scripts carry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>The stand-in's own call for hosts and tests: runs frames as the engine would.</summary>
    public static class Engine
    {
        /// <summary>
        /// Time advances by this fixed step each frame, whatever the wall clock does. Unity follows
        /// the real frame time and scales time by timeScale.
        /// </summary>
        public const float step = 1f / 30f;

        /// <summary>Start, Update, the coroutines and the end of frame, once per frame.</summary>
        public static void RunFrame(int frames = 1)
        {
            for (var i = 0; i < frames; i++)
            {
                Time.frameCount++;
                Time.time += step;
                Time.unscaledTime += step;
                var live = GameObject.all.Where(g => g.activeInHierarchy)
                    .SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
                foreach (var b in live.Where(b => !b.started && Runs(b)))
                {
                    b.started = true;
                    b.Call("Start", null);
                }
                // Unity also calls FixedUpdate and LateUpdate each frame, but this loop never
                // does.
                foreach (var b in live.Where(b => b.started && Runs(b))) b.Call("Update", null);
                Coroutines.Resume(false);
                Coroutines.Resume(true);
            }
        }

        private static bool Runs(MonoBehaviour b) { return b.enabled && b.awoken && !b.destroyed && b.gameObject.activeInHierarchy; }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int readyFrame;
        internal bool done;
    }

    public sealed class WaitForEndOfFrame
    {
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();
        private static bool inEndOfFrame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(GameObject go, MonoBehaviour owner)
        {
            foreach (var c in running.Where(c => c.owner == owner || go != null && c.owner.go == go).ToList())
            {
                c.done = true;
                running.Remove(c);
            }
        }

        internal static void Resume(bool endOfFrame)
        {
            inEndOfFrame = endOfFrame;
            foreach (var c in running.ToList())
            {
                if (c.done || c.readyFrame > Time.frameCount) continue;
                // Any other yielded value, a WWW included, resumes on the next frame whether or
                // not it is done. Unity waits for a yielded WWW to finish.
                var ready = c.wait is WaitForEndOfFrame ? endOfFrame
                    : c.wait is Coroutine inner ? !endOfFrame && inner.done : !endOfFrame;
                if (ready) Step(c);
            }
            inEndOfFrame = false;
        }

        private static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    Finish(c);
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Finish(c);
                return;
            }
            c.wait = c.routine.Current;
            if (c.wait is IEnumerator nested) c.wait = Start(c.owner, nested);
            c.readyFrame = c.wait is WaitForEndOfFrame ? (inEndOfFrame ? Time.frameCount + 1 : Time.frameCount)
                : c.wait is Coroutine ? 0 : Time.frameCount + 1;
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
        }
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
    }

    public enum ScreenOrientation
    {
        Portrait,
        LandscapeLeft
    }

    /// <summary>The host sets the screen's size and orientation.</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public static class Application
    {
        private static string _persistentDataPath;

        public static bool isEditor { get; set; }
        public static bool isPlaying { get { return true; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        /// <summary>The folder named by the UNITY_PERSISTENT_DATA_PATH environment variable, created on first use.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                // Without the variable, each run gets a new random temp folder, so nothing
                // persists between runs. Unity uses a fixed folder for each application.
                if (string.IsNullOrEmpty(path)) path = _persistentDataPath ?? (_persistentDataPath = Path.Combine(Path.GetTempPath(), "persistent-" + Guid.NewGuid().ToString("N")));
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// This only logs the URL, while Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogException(Exception exception) { Log("Exception: " + exception); }
    }

    public static class Resources
    {
        /// <summary>Loads the PNG shipped under Resources/ beside the program, or null when there is none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            // Only Texture2D is served, sized from the PNG header (big-endian width and height at
            // offsets 16 and 20), and no pixels are read. Unity loads any asset type.
            if (!typeof(T).IsAssignableFrom(typeof(Texture2D)) || !File.Exists(file)) return null;
            var bytes = File.ReadAllBytes(file);
            var tex = new Texture2D(ReadInt(bytes, 16), ReadInt(bytes, 20));
            tex.name = Path.GetFileName(path);
            return tex as T;
        }

        private static int ReadInt(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

        public static void UnloadUnusedAssets() { }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>Downloads a URL for real: http(s) through HttpClient, file:// from disk.</summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Task<string> _task;

        public WWW(string url)
        {
            var uri = new Uri(url);
            _task = uri.IsFile ? File.ReadAllTextAsync(uri.LocalPath) : client.GetStringAsync(uri);
        }

        public bool isDone { get { return _task.IsCompleted; } }
        public string error { get { return _task.IsFaulted ? _task.Exception.InnerException.Message : isDone ? null : string.Empty; } }
        public string text { get { return _task.IsCompletedSuccessfully ? _task.Result : string.Empty; } }

        public void Dispose() { }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
    }

    /// <summary>An orthographic camera: orthographicSize is half the height it sees, in world units.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 1f;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var d = position - transform.position;
            var halfWidth = orthographicSize * Screen.width / Screen.height;
            return new Vector3(d.x / (2f * halfWidth) + 0.5f, d.y / (2f * orthographicSize) + 0.5f, d.z);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene _active = new Scene { name = string.Empty };

        public static Scene GetActiveScene() { return _active; }
        /// <summary>
        /// Only the name changes, and at once. Unity loads the scene's objects and completes the
        /// load in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName) { _active = new Scene { name = sceneName }; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
    }
}
