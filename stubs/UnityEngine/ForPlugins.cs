// Stand-in for the Unity engine (not Unity's code): engine members that the plug-in stand-ins need and the
// engine stand-in does not have yet. AudioSource: only its volume so far (faded by DOTween's DOFade).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
    }
}
