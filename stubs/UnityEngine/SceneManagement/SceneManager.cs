// Stand-in for UnityEngine (Unity's engine API): UnityEngine.SceneManagement (named by the scripts' usings only).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
