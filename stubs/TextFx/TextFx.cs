// Stand-in for the TextFx package: a text that remembers which of its animations plays.
using UnityEngine;

namespace TextFx
{
    public class TextFxAnimationManager
    {
        internal int playing = -1;

        public void PlayAnimation(float delay, int animationIndex) { playing = animationIndex; }
    }

    public class TextFxUGUI : MonoBehaviour
    {
        public TextFxAnimationManager AnimationManager = new TextFxAnimationManager();
    }
}
