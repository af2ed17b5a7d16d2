/*
 * Runs one puzzle session between the level-select screen and the board. StartGame slides the
 * camera to local x 0, configures the board from the chosen level and shows the in-game UI;
 * InGameUI calls PuzzleGameStart back when its intro ends. PuzzleControl reports placed pieces and
 * the solve here, and the solve is saved through GameControl before the solved window appears.
 * QuitGame reverses the flow: it slides the camera to x -46 and re-shows the level list when the
 * move ends.
 */
using Obdevia.Puzzle.UI;
using DG.Tweening;
using UnityEngine;
using Obdevia.Puzzle.Sound;

namespace Obdevia.Puzzle
{
	public class InGameControl : MonoBehaviour
	{
		public static InGameControl Instance;

		/// <summary>
		/// Set by GameControl when a level button is clicked; read for the effect size and to save
		/// completion.
		/// </summary>
		public static LevelSelectButton PuzzleBeingSolved;

		[SerializeField]
		private Camera m_InGameCamera;

		[SerializeField]
		private InGameUI m_InGameUI;

		[SerializeField]
		private PuzzleControl m_InGamePuzzle;

		[SerializeField]
		private WindowFrame m_PuzzleSolveWindow;

		[SerializeField]
		private Transform m_StarEffectPrefab;

		public bool Block { set { m_InGameUI.Block = value; }}
		public bool CanvasRaycast { set { m_InGameUI.CanvasRaycast = value; } }

		private Sprite m_SampleImageSprite;

		/// <summary>
		/// Opened by RateUs.
		/// </summary>
		public static string RateUsLink = "https://play.google.com/store/apps/details?id=com.BrineZo.PuzzleInfinity.Puppies";

		private void Awake()
		{
			if (Instance == null)
			{
				Instance = this;
			}
		}

		private void Start()
		{
			m_InGamePuzzle.Init();
		}

		public void StartGame(LevelStats ls)
		{
			m_InGameCamera.transform.DOLocalMoveX(0f, 0.5f);
			CreatePuzzle(ls);
			m_InGameUI.Show();
		}

		private void CreatePuzzle(LevelStats ls)
		{
			m_SampleImageSprite = ls.m_LevelSprite;
			// The texture feeds the board; the sprite is kept for the solved window.
			m_InGamePuzzle.image = ls.m_LevelSprite.texture;
			// The grid grows with difficulty: 4x5 (20 pieces), 6x8 (48) and 8x11 (88), each with
			// its own drag area.
			if (ls.m_Difficulty == LevelStats.Difficulty.Easy)
			{
				m_InGamePuzzle.size = new Vector2(4f, 5f);
				m_InGamePuzzle.DragArea = m_InGamePuzzle.easyDragArea;
			}
			else if (ls.m_Difficulty == LevelStats.Difficulty.Medium)
			{
				m_InGamePuzzle.size = new Vector2(6f, 8f);
				m_InGamePuzzle.DragArea = m_InGamePuzzle.mediumDragArea;
			}
			else if (ls.m_Difficulty == LevelStats.Difficulty.Hard)
			{
				m_InGamePuzzle.size = new Vector2(8f, 11f);
				m_InGamePuzzle.DragArea = m_InGamePuzzle.hardDragArea;
			}

			// Layer tracking is cleared before NewGame; both toggles start on to match InGameUI's
			// default toggle states.
			m_InGamePuzzle.Reset();
			m_InGamePuzzle.NewGame();
			m_InGamePuzzle.TogglePuzzleMatrix = true;
			m_InGamePuzzle.ToggleSampleImage = true;
		}

		public void PuzzleGameStart()
		{
			m_InGamePuzzle.PrepareForGameStart();
		}

		#region UIfunction from ButtonPress
		public void OnTogglePuzzleMatrix(bool isOn)
		{
			m_InGamePuzzle.TogglePuzzleMatrix = isOn;
		}

		public void OnToggleSampleImage(bool isOn)
		{
			m_InGamePuzzle.ToggleSampleImage = isOn;
		}
		#endregion

		// 조각 놓으면 이펙트 생성 함수
		public void PlayPiecePlacedEffect(Vector3 piecePosition, Vector3 pieceScale)
		{
			Transform t_Effect = Instantiate(m_StarEffectPrefab);
			t_Effect.SetParent(m_InGamePuzzle.transform, false);

			// Keeps the effect's own z and shifts it right by a third and down by half of the
			// piece's scale.
			Vector3 vec3 = piecePosition;
			vec3.z = t_Effect.position.z;
			vec3.x += pieceScale.x / 3;
			vec3.y -= pieceScale.y / 2;
			t_Effect.transform.position = vec3;


			var ps = t_Effect.GetComponent<ParticleSystem>();
			var shape = ps.shape;
			// Harder grids get a smaller spawn radius: 0.08, 0.05, 0.03.
			if (PuzzleBeingSolved.Difficulty == (int)LevelStats.Difficulty.Easy) shape.radius = 0.08f;
			if (PuzzleBeingSolved.Difficulty == (int)LevelStats.Difficulty.Medium) shape.radius = 0.05f;
			if (PuzzleBeingSolved.Difficulty == (int)LevelStats.Difficulty.Hard) shape.radius = 0.03f;
			ps.Emit(Random.Range(15, 20));
			// The effect object is destroyed after 1.1 seconds.
			Destroy(ps.gameObject, 1.1f);
		}

		// 다 풀면 호출되는 함수
		public void GameComplete()
		{
			// Completion is saved at once, before the 0.5 s shrink of the board's parent.
			GameControl.Instance.SetLevelComplete(PuzzleBeingSolved);

			m_InGamePuzzle.transform.parent.DOScale(0f, 0.5f).OnComplete(() =>
			{
				m_InGameUI.HideControls();
				m_PuzzleSolveWindow.PuzzleSolved(m_SampleImageSprite);
			});
		}

		public void QuitGame()
		{
			m_InGameUI.Hide();
			// The level canvas is enabled again but stays blocked until the camera slide ends and
			// ShowSelf lifts the block.
			GameControl.Instance.Block = true;
			GameControl.Instance.Enable = true;

			m_InGameCamera.transform.DOLocalMoveX(-46f, 0.25f).OnComplete(() =>
			{
				GameControl.Instance.ShowSelf();
			});
		}

		public void CompleteQuitGame()
		{
			QuitGame();
			// Restores the solved window after the quit has started.
			m_PuzzleSolveWindow.Revert();
		}

		#region Functions for UI Button

		public void RateUs()
		{
			Application.OpenURL(RateUsLink);
		}
		#endregion
	}
}
