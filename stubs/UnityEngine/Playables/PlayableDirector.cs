// Stand-in for UnityEngine (Unity's engine API): UnityEngine.Playables.PlayableDirector, a timeline player that keeps its state.
namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1 }

    public class PlayableDirector : Behaviour
    {
        public PlayState state { get; private set; }
        public double time { get; set; }
        public void Play() { state = PlayState.Playing; time = 0; }
        public void Stop() { state = PlayState.Paused; time = 0; }
        public void Pause() { state = PlayState.Paused; }
    }
}
