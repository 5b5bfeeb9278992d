// Stand-in for the Unity engine: scenes, loaded by the host's builder of each name.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static event System.Action<Scene, LoadSceneMode> sceneLoaded;
        static readonly List<(AsyncOperation op, string name, LoadSceneMode mode, bool async)> pending = new List<(AsyncOperation, string, LoadSceneMode, bool)>();

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => pending.Add((new AsyncOperation(), sceneName, mode, false));
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            pending.Add((op, sceneName, LoadSceneMode.Single, true));
            return op;
        }

        internal static void Reset() { pending.Clear(); sceneLoaded = null; }

        /// <summary>At the start of a frame: a plain load happens now; an async one climbs to 0.9 over two frames, then loads.</summary>
        internal static void Process()
        {
            foreach (var p in pending.ToArray())
            {
                // The progress climbs in fixed steps of 0.45 in this stub, whereas Unity reports
                // the real progress of the load.
                if (p.async && p.op.progress < 0.9f) { p.op.progress = System.Math.Min(0.9f, p.op.progress + 0.45f); continue; }
                pending.Remove(p);
                Load(p.name, p.mode);
                p.op.progress = 1;
                p.op.done = true;
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var o in Engine.objects.ToArray())
                    if (!o.destroyed && o.transform.parent == null && !o.dontDestroy) Engine.DestroyNow(o);
            int first = Engine.objects.Count;
            Engine.loading++;
            try { Engine.SceneBuilders[name](); } finally { Engine.loading--; }
            foreach (var o in Engine.objects.Skip(first).Where(o => o.transform.parent == null).ToList()) Engine.Activate(o);
            sceneLoaded?.Invoke(new Scene { name = name }, mode);
        }
    }
}
