// Stand-in for the engine's scene manager, asynchronous loads and Resources (engine; not rebuilt
// here): scenes are the ones the host registered, loaded at the end of a frame as Unity does. Loads
// queue in order, and one held with allowSceneActivation false stalls those behind it.
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal int sceneIndex;
        public bool allowSceneActivation = true;
        public bool isDone { get; private set; }
        protected void SetDone() { isDone = true; }
        internal void Finish() { isDone = true; }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, System.Type type)
        {
            if (EngineHost.resources.TryGetValue(path, out Object asset) && type.IsInstanceOfType(asset)) return asset;
            string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ".png");
            if (type.IsAssignableFrom(typeof(Texture2D)) && File.Exists(file))
            {
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(File.ReadAllBytes(file));
                texture.name = Path.GetFileName(path);
                EngineHost.resources[path] = texture;
                return texture;
            }
            return null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(int buildIndex, string name) { this.buildIndex = buildIndex; this.name = name; }
        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        internal static Scene active = new Scene(-1, "");
        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(string sceneName) { LoadScene(EngineHost.SceneIndex(sceneName)); }
        public static void LoadScene(int sceneBuildIndex)
        {
            EngineHost.pendingLoads.Add(new AsyncOperation { sceneIndex = sceneBuildIndex });
        }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation { sceneIndex = EngineHost.SceneIndex(sceneName) };
            EngineHost.pendingLoads.Add(op);
            return op;
        }
    }
}
