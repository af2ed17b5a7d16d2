using UnityEngine;

namespace Obdevia.Puzzle.Sound
{
	/// <summary>
	/// All effects share one AudioSource. The static methods go through Instance, so a SoundControl
	/// must have run Awake first.
	/// </summary>
	public class SoundControl : MonoBehaviour
    {
		public static SoundControl Instance;

		#region Serialize Field
		[SerializeField]
		private AudioSource m_SoundEffectPlayer;

		[SerializeField]
		private AudioClip m_ClickSE;

		[SerializeField]
		private AudioClip m_CompleteSE;

		[SerializeField]
		private AudioClip m_PuzzlePutDownSE;
		#endregion

		private void Awake()
		{
			if (Instance == null)
			{
				Instance = this;
			}
		}

		#region SE setting functions
		/// <summary>
		/// Puts UI click sound into play
		/// </summary>
		public static void PlayButtonClickSE()
		{
			// Stop cuts any effect still playing on this source, so only one effect sounds at a
			// time.
			Instance.m_SoundEffectPlayer.Stop();
			Instance.m_SoundEffectPlayer.PlayOneShot(Instance.m_ClickSE, 1f);
		}

		/// <summary>
		/// Puts puzzle completion sound into play
		/// </summary>
		public static void PlayCompleteSE()
		{
			Instance.m_SoundEffectPlayer.Stop();
			Instance.m_SoundEffectPlayer.PlayOneShot(Instance.m_CompleteSE, 1f);
		}

		/// <summary>
		/// Puts puzzle put down sound into play
		/// </summary>
		public static void PlayPuzzlePutDownSE()
		{
			Instance.m_SoundEffectPlayer.Stop();
			Instance.m_SoundEffectPlayer.PlayOneShot(Instance.m_PuzzlePutDownSE, 1f);
		}
		#endregion

	}
}
