// Stand-in for Unity's scene manager (UnityEngine.SceneManagement): there are no scene files, so a
// scene is its name; the host builds a scene's objects once it is active.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static string activeScene = "LogoScene";
        static readonly List<(string scene, LoadSceneMode mode, AsyncOperation operation)> loads = new List<(string, LoadSceneMode, AsyncOperation)>();

        public static Scene GetActiveScene() => new Scene { name = activeScene };

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var operation = new AsyncOperation();
            loads.Add((sceneName, mode, operation));
            return operation;
        }

        /// <summary>A load reaches 0.9 in one frame, and is activated in the first frame that allows it.</summary>
        internal static void Step()
        {
            foreach (var load in loads.ToList())
            {
                load.operation.progress = 0.9f;
                if (!load.operation.allowSceneActivation) continue;
                loads.Remove(load);
                if (load.mode == LoadSceneMode.Single)
                    foreach (GameObject go in StandInPlayer.objects.Where(g => !StandInPlayer.Kept(g))) Object.Destroy(go);
                activeScene = load.scene;
                load.operation.progress = 1f;
                load.operation.isDone = true;
            }
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation
    {
        public float progress;
        public bool isDone;
        public bool allowSceneActivation = true;
    }
}
