// Stand-in for UnityEngine (Unity's engine API): UnityEngine.Playables.PlayableDirector, a timeline player that plays nothing.
namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        public void Play() { }
    }
}
