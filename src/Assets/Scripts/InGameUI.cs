/*
 * Drives the in-game canvas. Show sizes the canvas and fades it in while the controls pop in with
 * staggered delays, then scales the puzzle board up; after a timed wait it starts the puzzle and
 * hands input back. Hide fades out and disables the canvas. The raycast block is switched on at
 * the start of each transition, and only WaitForPuzzleBoardAnimation switches it off again.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Obdevia.Puzzle
{
	public class InGameUI : MonoBehaviour
    {
		[SerializeField]
		private Canvas m_Canvas;

		[SerializeField]
		private CanvasGroup m_CanvasGroup;

		[SerializeField]
		private Image m_Background;

		[SerializeField]
		private Animator m_PuzzleObject;

		[SerializeField]
		private Button m_BackButton;

		[SerializeField]
		private Toggle m_PuzzleMatrixOnOff;

		[SerializeField]
		private Toggle m_SampleImageOnOff;

		[SerializeField]
		private Button m_RateButton;

		[SerializeField]
		private Image m_RaycastBlock;

		public bool Block { set { m_RaycastBlock.enabled = value; } }
		public bool CanvasRaycast { set { this.GetComponent<GraphicRaycaster>().enabled = value; } }

		public void Show()
		{
			SetDefaultToggleStatus();

			// 동시작용 들어가서 이벤트 않들어가게 원천 봉쇄
			Block = true;

			// 캔버스, 비율 맞춰주기, 조각판 배치
			m_Canvas.enabled = true;
			(m_Canvas.GetComponent<RectTransform>()).sizeDelta = new Vector2(GameControl.ScreenRatio * 960f, 960f);
			// Alpha 0 and board scale 0 are where the fade and the pop below start; the canvas
			// above is 960 high and ScreenRatio times 960 wide, e.g. 540 for a ratio of 0.5625.
			m_CanvasGroup.alpha = 0f;
            m_PuzzleObject.gameObject.SetActive(true);
            m_PuzzleObject.transform.localScale = Vector3.zero;

			// 조각판 약간 나타난 다음에 그에 따라서 buttonlist UI 팝
			ShowControls();

			// 나타나기, 0.25초
			m_CanvasGroup.DOFade(1f, 0.25f)
				.OnComplete(() =>
				{
					// The board grows only after the 0.25 s fade, over 0.8 s with overshoot.
					m_PuzzleObject.transform.DOScale(1f, 0.8f).SetEase(Ease.OutBack);
					StartCoroutine(WaitForPuzzleBoardAnimation());
				});
		}

		private void SetDefaultToggleStatus()
		{
			m_PuzzleMatrixOnOff.isOn = true;
			m_SampleImageOnOff.isOn = true;
		}

		private IEnumerator WaitForPuzzleBoardAnimation()
		{
			// One second later the puzzle is prepared; 0.75 s after that the level-select canvas
			// is disabled and the block lifted.
			yield return new WaitForSeconds(1); // 얘가 초기이펙트 끝나는 시간
			InGameControl.Instance.PuzzleGameStart();
			yield return new WaitForSeconds(0.75f); // Wait

			GameControl.Instance.Enable = false;

			Block = false;
		}

		public void Hide()
		{
			// 동시작용 들어가서 이벤트 않들어가게 원천 봉쇄
			Block = true;
			m_CanvasGroup.DOFade(0f, 0.25f)
				.OnComplete(() =>
				{
					m_Canvas.enabled = false;
					m_PuzzleObject.gameObject.SetActive(false);
					// Scale returns to one after hiding; Show sets it to zero again before
					// animating.
					m_PuzzleObject.transform.localScale = Vector3.one;
				});
		}

		public void HideControls()
		{
			m_BackButton.transform.DOScale(0f, 0.25f).SetEase(Ease.InBack);
			// Each control starts shrinking 0.1 s after the previous one.
			m_PuzzleMatrixOnOff.transform.DOScale(0f, 0.25f).SetDelay(0.1f).SetEase(Ease.InBack);
			m_SampleImageOnOff.transform.DOScale(0f, 0.25f).SetDelay(0.2f).SetEase(Ease.InBack);
			m_RateButton.transform.DOScale(0f, 0.25f).SetDelay(0.3f).SetEase(Ease.InBack);
		}

		public void ShowControls()
		{
			// Scales are zeroed first so each pop starts from nothing; delays of 0.3 to 0.6 s
			// place the buttons after the 0.25 s fade begins.
			m_BackButton.transform.localScale = Vector3.zero;
			m_PuzzleMatrixOnOff.transform.localScale = Vector3.zero;
			m_SampleImageOnOff.transform.localScale = Vector3.zero;
			m_RateButton.transform.localScale = Vector3.zero;

			m_BackButton.transform.DOScale(1f, 0.25f).SetDelay(0.3f).SetEase(Ease.OutBack);
			m_PuzzleMatrixOnOff.transform.DOScale(1f, 0.25f).SetDelay(0.4f).SetEase(Ease.OutBack);
			m_SampleImageOnOff.transform.DOScale(1f, 0.25f).SetDelay(0.5f).SetEase(Ease.OutBack);
			m_RateButton.transform.DOScale(1f, 0.25f).SetDelay(0.6f).SetEase(Ease.OutBack);
		}
	}
}
