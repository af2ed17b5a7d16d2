using UnityEngine;
using UnityEngine.UI;

namespace Obdevia.Puzzle.UI
{
	public class WindowFrame : MonoBehaviour
	{
		[SerializeField]
		private Image m_PuzzleImage;

		public void PuzzleSolved(Sprite puzzleSprite)
		{
			m_PuzzleImage.sprite = puzzleSprite;
			gameObject.SetActive(true);
		}

		public void Revert()
		{
			gameObject.SetActive(false);
		}
	}
}
