/*
 * Lets a UI event play the shared click sound through an instance method.
 */
using UnityEngine;

namespace Obdevia.Puzzle.Sound
{
    public class ButtonClickSE : MonoBehaviour
    {
        public void PlaySoundSE()
        {
            SoundControl.PlayButtonClickSE();
        }
    }
}
