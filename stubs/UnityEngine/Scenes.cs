// Stand-in for Unity's scene management (UnityEngine.SceneManagement): scenes are built by what the host says they hold.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private readonly int doneFrame;

        internal AsyncOperation(int doneFrame)
        {
            this.doneFrame = doneFrame;
        }

        public virtual bool isDone
        {
            get { return Time.frameCount >= doneFrame; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        internal const string DontDestroyOnLoadScene = "DontDestroyOnLoad";
        internal static readonly List<string> loaded = new List<string>();
        internal static string activeSceneName;

        /// <summary>
        /// The scene's objects are built within this call, while Unity's LoadScene finishes on the
        /// next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Load(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Load(sceneName, mode) ? new AsyncOperation(Time.frameCount + 1) : null;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            // Unloading the only loaded scene is allowed here, where Unity refuses to unload the
            // last loaded scene.
            if (!loaded.Contains(sceneName))
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            DestroyScene(sceneName);
            loaded.Remove(sceneName);
            if (activeSceneName == sceneName)
            {
                activeSceneName = loaded.Count > 0 ? loaded[0] : null;
            }
            return new AsyncOperation(Time.frameCount + 1);
        }

        private static bool Load(string sceneName, LoadSceneMode mode)
        {
            System.Action build;
            if (!Host.Scenes.TryGetValue(sceneName, out build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return false;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (string scene in loaded.ToArray())
                {
                    DestroyScene(scene);
                }
                loaded.Clear();
            }
            loaded.Add(sceneName);
            string active = activeSceneName;
            activeSceneName = sceneName;
            build();
            if (mode == LoadSceneMode.Additive && active != null)
            {
                activeSceneName = active;
            }
            return true;
        }

        private static void DestroyScene(string sceneName)
        {
            foreach (GameObject go in Host.LiveObjects())
            {
                if (go.transform.parent == null && go.sceneName == sceneName)
                {
                    Object.DestroyImmediate(go);
                }
            }
        }

        internal static void Clear()
        {
            loaded.Clear();
            activeSceneName = null;
        }
    }
}
