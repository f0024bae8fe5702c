// Stand-in for UnityEngine (Unity's engine API): UnityEngine.U2D, a sprite atlas (named by the scripts' usings only).
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object { }
}
