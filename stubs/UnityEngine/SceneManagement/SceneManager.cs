// Stand-in for UnityEngine (Unity's engine API): UnityEngine.SceneManagement, the one scene the host builds.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name => "Main";
        public int buildIndex => 0;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();
    }
}
