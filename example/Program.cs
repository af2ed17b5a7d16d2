// The start: does the Unity player's part and no more. Builds the scene in code as the Unity scene would hold it, runs frames,
// takes the player's input as typed commands (look, click NAME [N], drag X1 Y1 X2 Y2, wait S) and shows the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Obdevia.Puzzle;
using Obdevia.Puzzle.Sound;
using Obdevia.Puzzle.UI;
using Studio23.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Program
{
	static Transform[] roots;
	static GraphicRaycaster inGameRaycaster;
	static ButtonClickSE clickSound;

	public static void Main()
	{
		Load();
		for (string line; (line = Console.ReadLine()) != null;)
		{
			try { Run(line); }
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("commands: look, click NAME [N], drag X1 Y1 X2 Y2, wait S"); }
		}
	}

	public static void Load()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Engine.Reset();
		var prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);

		var sound = new GameObject("SoundControl");
		Set(sound.AddComponent<SoundControl>(), "m_SoundEffectPlayer", sound.AddComponent<AudioSource>(), "m_ClickSE", new AudioClip { name = "click" },
			"m_CompleteSE", new AudioClip { name = "complete" }, "m_PuzzlePutDownSE", new AudioClip { name = "put_down" });
		clickSound = sound.AddComponent<ButtonClickSE>();

		var levelSelect = new GameObject("LevelSelect");
		var gameControl = levelSelect.AddComponent<GameControl>();
		var tabs = Make("Tabs", levelSelect).AddComponent<UITabMenu>();
		var contents = new Transform[3];
		var levels = new LevelStats[3][];
		var links = new OutLink[3];
		for (int d = 0; d < 3; d++)
		{
			string difficulty = ((LevelStats.Difficulty)d).ToString();
			AddButton(Make(difficulty, tabs.gameObject));
			var view = Make(difficulty + " ScrollView", levelSelect);
			view.SetActive(d == 0);
			contents[d] = Make("Content", Make("Viewport", view)).transform;
			levels[d] = Enumerable.Range(1, 3).Select(i => new LevelStats { m_Difficulty = (LevelStats.Difficulty)d, m_LevelSprite = new Sprite { name = "puzzle_" + i, texture = new Texture2D() } }).ToArray();
			links[d] = new OutLink { m_Sprite = new Sprite { name = "more_" + difficulty }, m_URL = "https://example.com/puzzles/" + difficulty };
		}
		var levelButton = Make("LevelButton", prefabs);
		Set(levelButton.AddComponent<LevelSelectButton>(), "m_LevelButtonImage", levelButton.AddComponent<Image>(),
			"m_Button", AddButton(levelButton, levelButton.AddComponent<ButtonClickSE>()), "m_CompleteStar", Make("Star", levelButton).AddComponent<Image>());
		var outLinkButton = Make("OutLinkButton", prefabs);
		AddButton(outLinkButton);
		Make("Image", outLinkButton).AddComponent<Image>();
		Set(gameControl, "m_RaycastBlock", Block(levelSelect), "m_Canvas", levelSelect.AddComponent<Canvas>(), "m_DifficultyTabMenu", tabs,
			"m_EasyLevels", levels[0], "m_MediumLevels", levels[1], "m_HardLevels", levels[2],
			"m_EasyLevelOutLink", links[0], "m_MediumLevelOutLink", links[1], "m_HardLevelOutLink", links[2],
			"m_LevelButtonPrefab", levelButton.transform, "m_OutLinkButtonPrefab", outLinkButton.transform,
			"m_EasyLevelScrollViewContent", contents[0], "m_MediumLevelScrollViewContent", contents[1], "m_HardLevelScrollViewContent", contents[2],
			"m_GrayScaleMat", new Material { name = "GrayScale" });

		var camera = new GameObject("Camera").AddComponent<Camera>();
		camera.transform.localPosition = new Vector3(-46, 0, 0);

		var inGame = new GameObject("InGameControl").AddComponent<InGameControl>();
		var ui = new GameObject("InGameCanvas");
		var canvas = ui.AddComponent<Canvas>();
		canvas.enabled = false;
		ui.AddComponent<RectTransform>();
		inGameRaycaster = ui.AddComponent<GraphicRaycaster>();
		var background = Make("Background", ui).AddComponent<Image>();
		var window = Make("SolvedWindow", ui);
		var windowFrame = window.AddComponent<WindowFrame>();
		Set(windowFrame, "m_PuzzleImage", Make("Picture", window).AddComponent<Image>());
		AddButton(Make("Done", window), null, inGame.CompleteQuitGame);
		window.SetActive(false);

		var puzzleObject = new GameObject("PuzzleObject");
		var puzzle = Make("PuzzleControl", puzzleObject).AddComponent<PuzzleControl>();
		puzzle.transform.localScale = new Vector3(8, 10, 1);
		puzzle.easyDragArea = new Rect(-5, -4, 11.5f, 12.75f);
		puzzle.mediumDragArea = new Rect(-5, -4.5f, 11, 13);
		puzzle.hardDragArea = new Rect(-5, -4.6f, 11, 13);
		puzzleObject.SetActive(false);

		var starEffect = Make("StarEffect", prefabs);
		starEffect.AddComponent<ParticleSystem>();
		Set(ui.AddComponent<InGameUI>(), "m_Canvas", canvas, "m_CanvasGroup", ui.AddComponent<CanvasGroup>(), "m_Background", background,
			"m_PuzzleObject", puzzleObject.AddComponent<Animator>(), "m_BackButton", AddButton(Make("Back", ui), null, inGame.QuitGame),
			"m_RateButton", AddButton(Make("Rate", ui), null, inGame.RateUs), "m_PuzzleMatrixOnOff", AddToggle("Grid", ui, inGame.OnTogglePuzzleMatrix),
			"m_SampleImageOnOff", AddToggle("Sample", ui, inGame.OnToggleSampleImage), "m_RaycastBlock", Block(ui));
		Set(inGame, "m_InGameCamera", camera, "m_InGameUI", ui.GetComponent<InGameUI>(), "m_InGamePuzzle", puzzle,
			"m_PuzzleSolveWindow", windowFrame, "m_StarEffectPrefab", starEffect.transform);

		roots = new[] { sound, levelSelect, camera.gameObject, inGame.gameObject, ui, puzzleObject }.Select(g => g.transform).ToArray();
		Engine.Frame();
	}

	public static void Run(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words.FirstOrDefault())
		{
			case "look":
				foreach (var (t, depth, canvas) in Shown())
					Console.WriteLine(new string(' ', 2 * depth) + t.gameObject.name + Shows(t, canvas));
				break;
			case "click":
				Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
				break;
			case "drag":
				Drag(new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0), new Vector3(float.Parse(words[3]), float.Parse(words[4]), 0));
				break;
			case "wait":
				for (int i = 0; i < float.Parse(words[1]) * 60; i++) Engine.Frame();
				break;
			case null:
				break;
			default:
				throw new FormatException();
		}
	}

	// each active, unscaled object not under a disabled Canvas, with its depth and the Canvas it is under
	static IEnumerable<(Transform t, int depth, Canvas canvas)> Shown(Transform t = null, int depth = 0, Canvas canvas = null)
	{
		foreach (Transform child in t == null ? roots : Enumerable.Range(0, t.childCount).Select(t.GetChild))
		{
			Canvas own = child.GetComponent<Canvas>() ?? canvas;
			if (!child.gameObject.activeSelf || own != null && !own.enabled || child.localScale.x == 0) continue;
			yield return (child, depth, own);
			foreach (var shown in Shown(child, depth + 1, own)) yield return shown;
		}
	}

	static string Shows(Transform t, Canvas canvas)
	{
		string s = canvas == null ? $" ({t.position.x:0.###}, {t.position.y:0.###}, {t.position.z:0.#####})" : "";
		var image = t.GetComponent<Image>();
		if (image != null && image.enabled) s += " image " + (image.sprite?.name ?? "blank") + (image.material != null ? " grey" : "");
		if (t.GetComponent<Button>() != null) s += " button";
		var toggle = t.GetComponent<Toggle>();
		if (toggle != null) s += toggle.isOn ? " toggle on" : " toggle off";
		var group = t.GetComponent<CanvasGroup>();
		return group != null ? s + $" alpha {group.alpha:0.##}" : s;
	}

	static void Click(string name, int n)
	{
		var shown = Shown().ToList();
		var (t, _, canvas) = shown.Where(s => s.t.gameObject.name.Replace("(Clone)", "") == name && (s.t.GetComponent<Button>() != null || s.t.GetComponent<Toggle>() != null)).ElementAtOrDefault(n - 1);
		if (t == null) Console.WriteLine("no " + name + " shown");
		else if (shown.Any(s => s.canvas == canvas && s.t.gameObject.name == "RaycastBlock" && s.t.GetComponent<Image>().enabled)) Console.WriteLine(name + " is blocked");
		else if (t.GetComponent<Button>() is Button button) button.onClick.Invoke();
		else t.GetComponent<Toggle>().isOn ^= true;
	}

	static void Drag(Vector3 from, Vector3 to)
	{
		Input.mousePosition = from;
		Input.buttonHeld = true;
		Engine.Frame();
		if (inGameRaycaster.enabled) Console.WriteLine($"nothing to drag at {from.x} {from.y}");
		for (int i = 1; i <= 5 && !inGameRaycaster.enabled; i++)
		{
			Input.mousePosition = from + (to - from) * (i / 5f);
			Engine.Frame();
		}
		Input.buttonHeld = false;
		Engine.Frame();
	}

	static GameObject Make(string name, GameObject parent)
	{
		var g = new GameObject(name);
		g.transform.SetParent(parent.transform, false);
		return g;
	}

	static Image Block(GameObject canvas)
	{
		var block = Make("RaycastBlock", canvas).AddComponent<Image>();
		block.enabled = false;
		return block;
	}

	// a Button wired to a click sound, and to an action where given
	static Button AddButton(GameObject g, ButtonClickSE se = null, UnityAction action = null)
	{
		var button = g.AddComponent<Button>();
		button.onClick.AddListener((se ?? clickSound).PlaySoundSE);
		if (action != null) button.onClick.AddListener(action);
		return button;
	}

	static Toggle AddToggle(string name, GameObject parent, UnityAction<bool> action)
	{
		var toggle = Make(name, parent).AddComponent<Toggle>();
		toggle.onValueChanged.AddListener(on => clickSound.PlaySoundSE());
		toggle.onValueChanged.AddListener(action);
		return toggle;
	}

	// sets serialized fields as the inspector would: name, value, name, value...
	static void Set(object target, params object[] fields)
	{
		for (int i = 0; i < fields.Length; i += 2)
			target.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, fields[i + 1]);
	}
}
