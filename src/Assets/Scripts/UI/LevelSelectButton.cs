/*
 * Shows one level in the selection list and holds its difficulty and stage for saving completion.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Obdevia.Puzzle.UI
{
	public class LevelSelectButton : MonoBehaviour
	{
		[SerializeField]
		private Image m_LevelButtonImage;

		[SerializeField]
		private Button m_Button;

		[SerializeField]
		private Image m_CompleteStar;

		public int Difficulty;
		public int Stage;

		public void SetupButtonEvents(LevelStats stats, Action<LevelSelectButton> buttonEvent)
		{
			m_LevelButtonImage.sprite = stats.m_LevelSprite;
			// The listener passes this button to the callback, which GameControl stores as the
			// puzzle in progress.
			m_Button.onClick.AddListener(() => { buttonEvent(this); });

			Difficulty = (int)stats.m_Difficulty;
			// Parsed from the sprite name from index 7 onward, so names need seven leading
			// characters and then a number; the stage is 1-based.
			Stage = Convert.ToInt16(stats.m_LevelSprite.name.Substring(7));
			bool completion = GameControl.Instance.GetLevelComplete(Difficulty, Stage);
			// Incomplete levels get their own copy of the grayscale material; null gives the
			// default look.
			m_LevelButtonImage.material = (completion) ? null : GameObject.Instantiate(GameControl.Instance.m_GrayScaleMat);
			m_CompleteStar.gameObject.SetActive(false);
		}

		public void Complete()
		{
			m_LevelButtonImage.material = null;
		}
	}
}
