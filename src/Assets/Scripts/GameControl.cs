/*
 * Builds the level-select screen and keeps per-difficulty completion flags in PlayerPrefs. Start
 * calls Init, which first loads or creates the stored flags, then spawns one button per configured
 * level under the scroll content of that level's difficulty, appends one outbound-link button to
 * each list, and hooks up the difficulty tab menu. Choosing a level stores its button in
 * InGameControl.PuzzleBeingSolved, blocks this screen's raycasts and hands the level to
 * InGameControl.StartGame. InGameControl later calls SetLevelComplete and ShowSelf. Buttons read
 * their completion from PlayerPrefs during setup, so the stored keys must exist before any button
 * is created.
 */
using Obdevia.Puzzle.UI;
using Studio23.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Obdevia.Puzzle
{
	/// <summary>
	/// Inspector-edited data for one level: its difficulty and the sprite used both as the button
	/// image and as the puzzle texture, whose name also supplies the stage number.
	/// </summary>
	[Serializable]
	public class LevelStats
	{
		/// <summary>
		/// The integer values 0, 1 and 2 are also the index into the completion lists, the suffix
		/// of the PlayerPrefs keys and the tab index handled in OnTabMenuSelected.
		/// </summary>
		public enum Difficulty
		{
			Easy,
			Medium,
			Hard
		}

		public Difficulty m_Difficulty;

		public Sprite m_LevelSprite;
	}

	/// <summary>
	/// Sprite and URL for the extra button appended to the end of a difficulty list; clicking it
	/// opens the URL.
	/// </summary>
	[Serializable]
	public class OutLink
	{
		public Sprite m_Sprite;

		public string m_URL;
	}

	public class GameControl : MonoBehaviour
	{
		public static GameControl Instance;

		/// <summary>
		/// Width divided by height, computed in Init; InGameUI reads it to size its canvas, so Init
		/// must run before the first Show.
		/// </summary>
		public static float ScreenRatio;

		[SerializeField]
		private Image m_RaycastBlock;

		[SerializeField]
		private Canvas m_Canvas;

		[SerializeField]
		private UITabMenu m_DifficultyTabMenu;

		/// <summary>
		/// Switches the whole level-select canvas; InGameUI turns it off once a puzzle is running,
		/// and QuitGame turns it back on.
		/// </summary>
		public bool Enable { set { m_Canvas.enabled = value; } }
		/// <summary>
		/// While the block image is enabled, the level list cannot be clicked; it stays on from
		/// level choice until ShowSelf.
		/// </summary>
		public bool Block { set { m_RaycastBlock.enabled = value; } }

		/// <summary>
		/// The array lengths set the length of each stored completion string, one character per
		/// level.
		/// </summary>
		public LevelStats[] m_EasyLevels;
		public LevelStats[] m_MediumLevels;
		public LevelStats[] m_HardLevels;

		#region OutlinkSection
		public OutLink m_EasyLevelOutLink;
		public OutLink m_MediumLevelOutLink;
		public OutLink m_HardLevelOutLink;
		#endregion

		[SerializeField]
		private Transform m_LevelButtonPrefab;

		[SerializeField]
		private Transform m_OutLinkButtonPrefab;

		[SerializeField]
		private Transform m_EasyLevelScrollViewContent;

		[SerializeField]
		private Transform m_MediumLevelScrollViewContent;

		[SerializeField]
		private Transform m_HardLevelScrollViewContent;

		public Material m_GrayScaleMat;

		/// <summary>
		/// Indexed [difficulty][stage - 1]; filled once from PlayerPrefs, and SetLevelComplete
		/// writes only the stored string, not this list.
		/// </summary>
		private List<List<bool>> levelCompletion;

		private void Awake()
		{
			// Only the first instance registers; later ones leave Instance as it is.
			if (Instance == null)
			{
				Instance = this;
			}
		}

		private void Start()
		{
			Init();
		}

		public void Init()
		{
			ScreenRatio = (float)Screen.width / Screen.height;
			// Must come before the buttons, because each button's setup reads its stored flag
			// through GetLevelComplete.
			GetLevelCompletionData();

			foreach (LevelStats easyLevel in m_EasyLevels)
			{
				InstantiateLevelButton(easyLevel);
			}

			foreach (LevelStats mediumLevel in m_MediumLevels)
			{
				InstantiateLevelButton(mediumLevel);
			}

			foreach (LevelStats hardLevel in m_HardLevels)
			{
				InstantiateLevelButton(hardLevel);
			}

			// Added after the level buttons, so each outlink ends up as the last entry in its
			// list.
			InstantiateOutLink(m_EasyLevelScrollViewContent, m_EasyLevelOutLink);
			InstantiateOutLink(m_MediumLevelScrollViewContent, m_MediumLevelOutLink);
			InstantiateOutLink(m_HardLevelScrollViewContent, m_HardLevelOutLink);

			m_DifficultyTabMenu.OnTabSelectedCallback = OnTabMenuSelected;
		}

		#region  Level complete storage
		/// <summary>
		/// call this only once at the beginning, load and set the progression from pref
		/// </summary>
		private void GetLevelCompletionData()
		{
			levelCompletion = new List<List<bool>>();

			// One key per difficulty, each holding a string of '0' and '1' characters in stage
			// order.
			for (int i = 0; i < Enum.GetValues(typeof(LevelStats.Difficulty)).Length; ++i)
			{
				levelCompletion.Add(new List<bool>());
				// A missing key is created as all zeros, e.g. "00000" for five easy levels.
				if (!PlayerPrefs.HasKey("levelcompletion_" + i))
				{
					string data = string.Empty;
					for (int j = 0; j < this.GetLevelArrayCount(i); ++j)
					{
						this.levelCompletion[i].Add(false);
						data += "0";
					}

					PlayerPrefs.SetString("levelcompletion_" + i, data);
				}
				else
				{
					// PadRight lengthens a stored string when levels were added, e.g. "10" with 4
					// levels becomes "1000"; a longer stored string is kept as it is.
					string data = PlayerPrefs.GetString("levelcompletion_" + i).PadRight(this.GetLevelArrayCount(i), '0');
					PlayerPrefs.SetString("levelcompletion_" + i, data);
					for (int j = 0; j < data.Length; ++j)
					{
						this.levelCompletion[i].Add(data[j] == '1');
					}
				}
			}
		}

		/// <summary>
		/// Maps a difficulty index to the length of its level array; any other value gives 0.
		/// </summary>
		private int GetLevelArrayCount(int difficulty)
		{
			if (difficulty == (int)LevelStats.Difficulty.Easy) return(this.m_EasyLevels.Length);
			if (difficulty == (int)LevelStats.Difficulty.Medium) return(this.m_MediumLevels.Length);
			if (difficulty == (int)LevelStats.Difficulty.Hard) return(this.m_HardLevels.Length);
			return(0);
		}

		public void SetLevelComplete(LevelSelectButton completePuzzleButton)
		{
			string dicLevelKey = "levelcompletion_" + completePuzzleButton.Difficulty;
			string originalValue = PlayerPrefs.GetString(dicLevelKey);
			string changedValue = string.Empty;

			// Rebuilds the string character by character and sets only position Stage - 1, e.g.
			// "0100" with Stage 3 becomes "0110"; a stage past the string's end changes nothing.
			for (int i = 0; i < originalValue.Length; ++i)
			{
				changedValue += (i == completePuzzleButton.Stage - 1) ? "1" : originalValue[i] + string.Empty;
			}

			PlayerPrefs.SetString(dicLevelKey, changedValue);

			// Drops the button's grayscale material so the list shows the level as done.
			completePuzzleButton.Complete();
		}

		public bool GetLevelComplete(int diff, int stage)
		{
			string completeStats = PlayerPrefs.GetString("levelcompletion_" + diff);
			// Stage is 1-based, so stage 1 reads the first character.
			return (completeStats[stage - 1] == '1');
		}
		#endregion

		#region  Buttons and Outlink instantiation
		private void InstantiateLevelButton(LevelStats ls)
		{
			Transform parent = null;
			// The parent is chosen from the level's own m_Difficulty, not from the array it came
			// from; an unmatched value spawns no button.
			if (ls.m_Difficulty == LevelStats.Difficulty.Easy) parent = m_EasyLevelScrollViewContent;
			if (ls.m_Difficulty == LevelStats.Difficulty.Medium) parent = m_MediumLevelScrollViewContent;
			if (ls.m_Difficulty == LevelStats.Difficulty.Hard) parent = m_HardLevelScrollViewContent;
			if (parent == null) return;

			Transform t_Button = Instantiate(m_LevelButtonPrefab);
			// worldPositionStays is false, so the prefab keeps its local layout under the scroll
			// content.
			t_Button.SetParent(parent, false);

			var script = t_Button.GetComponent<LevelSelectButton>();
			// A click records the button as the puzzle in progress, then starts the game with this
			// level.
			script.SetupButtonEvents(ls, (target) =>
			{
				InGameControl.PuzzleBeingSolved = target;
				HideSelf(ls);
			});
		}

		private void InstantiateOutLink(Transform content, OutLink outlink)
		{
			Transform t_Button = Instantiate(m_OutLinkButtonPrefab);
			t_Button.SetParent(content, false);
			// Expects the sprite Image on the prefab's first child and a Button on its root.
			t_Button.GetChild(0).GetComponent<Image>().sprite = outlink.m_Sprite;
			t_Button.GetComponent<Button>().onClick.AddListener(() => Application.OpenURL(outlink.m_URL));
		}
		#endregion

		/// <summary>
		/// Only blocks the list here; InGameUI disables the canvas itself after the board
		/// animation.
		/// </summary>
		public void HideSelf(LevelStats ls)
		{
			// hide level select stuff
			Block = true;
			InGameControl.Instance.StartGame(ls);
		}

		/// <summary>
		/// Called when QuitGame's camera slide finishes, lifting the block set in HideSelf.
		/// </summary>
		public void ShowSelf()
		{
			// show level select stuff
			Block = false;
		}

		/// <summary>
		/// Activates the scroll view two levels above the chosen content and hides the other two;
		/// indices outside 0 to 2 change nothing.
		/// </summary>
		private void OnTabMenuSelected(int index)
		{
			switch (index)
			{
				case (int)LevelStats.Difficulty.Easy:
					m_EasyLevelScrollViewContent.parent.parent.gameObject.SetActive(true);
					m_MediumLevelScrollViewContent.parent.parent.gameObject.SetActive(false);
					m_HardLevelScrollViewContent.parent.parent.gameObject.SetActive(false);
					break;
				case (int)LevelStats.Difficulty.Medium:
					m_EasyLevelScrollViewContent.parent.parent.gameObject.SetActive(false);
					m_MediumLevelScrollViewContent.parent.parent.gameObject.SetActive(true);
					m_HardLevelScrollViewContent.parent.parent.gameObject.SetActive(false);
					break;
				case (int)LevelStats.Difficulty.Hard:
					m_EasyLevelScrollViewContent.parent.parent.gameObject.SetActive(false);
					m_MediumLevelScrollViewContent.parent.parent.gameObject.SetActive(false);
					m_HardLevelScrollViewContent.parent.parent.gameObject.SetActive(true);
					break;
				default:
					break;
			}
		}
	}
}
