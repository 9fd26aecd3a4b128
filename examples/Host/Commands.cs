// The start's typed commands, one a line: click NAME, toggle NAME, drag DX, press X Y, release,
// key escape, wait SECONDS, show, send OBJECT METHOD ARG, quit. Each runs at least one frame after
// it so its effect shows; everything is printed through Engine.Output.
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Commands
{
	/// <summary>
	/// Screen position of the last press, kept so that `release` lifts the touch where it went
	/// down. Before any press it holds the default zero vector.
	/// </summary>
	private static Vector3 _mouse;

	public static void Print(string p_text)
	{
		Engine.Output(p_text);
	}

	/// <summary>Carries out one command line; false when the program should end.</summary>
	public static bool Execute(string p_line)
	{
		// A null line ends the program, the same as end of input or `quit`.
		if (p_line == null)
			return false;
		string line = p_line.Trim();
		// Blank lines and lines starting with # run nothing. The result still ends the loop if a
		// quit was already requested.
		if (line.Length == 0 || line.StartsWith("#"))
			return !Engine.QuitRequested;

		// Only the command word is lowercased; the arguments keep their case. For example, "CLICK
		// Button_PLAY" gives command "click" and rest "Button_PLAY", and a bare "show" gives an
		// empty rest.
		int space = line.IndexOf(' ');
		string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
		string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
		// A failing command is logged and the session goes on. For example, "wait abc" throws from
		// float.Parse and is caught here.
		try
		{
			switch (command)
			{
				// `quit` returns at once, without the frame the other commands run.
				case "quit": return false;
				case "click": Click(rest); break;
				case "toggle": Toggle(rest); break;
				case "drag": Drag(rest); break;
				case "press": Press(rest); break;
				case "release": Release(); break;
				case "key": Key(rest); break;
				case "wait": Wait(rest); break;
				case "show": Show(); break;
				case "send": Send(rest); break;
				default: Print("unknown command: " + line); break;
			}
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
		// A command that led the game to Application.Quit also ends the loop here.
		return !Engine.QuitRequested;
	}

	private static GameObject FindActive(string p_command, string p_name)
	{
		// An empty name skips the lookup, and the message then shows "(none)" instead of a blank
		// name.
		GameObject go = p_name.Length == 0 ? null : Engine.Find(p_name);
		if (go == null)
			Print(p_command + ": no active object named " + (p_name.Length == 0 ? "(none)" : p_name));
		return go;
	}

	/// <summary>NGUI ignores a press on a button whose collider is off (disabled or sliding out).</summary>
	private static bool IsPressable(string p_command, GameObject p_object)
	{
		// An object without a collider counts as pressable; only a collider that is present and
		// disabled blocks the press.
		Collider collider = p_object.GetComponent<Collider>();
		if (collider != null && !collider.enabled)
		{
			Print(p_command + ": " + p_object.name + " is disabled");
			// A refused press still runs a frame, so every command that reaches its handler
			// advances time.
			Engine.Frame();
			return false;
		}
		return true;
	}

	/// <summary>The scene's active UIEventHandler, the target of the buttons' UIButtonMessage.</summary>
	private static UIEventHandler Handler(string p_command)
	{
		// The first active object in Engine.Objects order that carries a UIEventHandler wins.
		// Handlers on inactive objects are skipped.
		foreach (GameObject go in Engine.Objects)
		{
			if (!go.activeInHierarchy)
				continue;
			UIEventHandler handler = go.GetComponent<UIEventHandler>();
			if (handler != null)
				return handler;
		}
		Print(p_command + ": no UI event handler in this scene");
		return null;
	}

	private static float Number(string p_text)
	{
		// Invariant culture makes "0.5" parse the same in every locale. Text that is not a number
		// throws, and Execute catches it.
		return float.Parse(p_text, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	private static void Click(string p_name)
	{
		GameObject go = FindActive("click", p_name);
		if (go == null || !IsPressable("click", go))
			return;

		// A ButtonTarget sends its own method to its own target, and the scene's UIEventHandler is
		// not involved.
		ButtonTarget target = go.GetComponent<ButtonTarget>();
		if (target != null)
		{
			target.target.SendMessage(target.method);
		}
		else
		{
			UIEventHandler handler = Handler("click");
			if (handler == null)
				return;
			handler.ClickGameobject(go);
		}
		// The app-of-the-day button's NGUI On Click also calls ClickAotD.Click.
		ClickAotD aotd = go.GetComponent<ClickAotD>();
		if (aotd != null)
			aotd.Click();
		Engine.Frame();
	}

	private static void Toggle(string p_name)
	{
		GameObject go = FindActive("toggle", p_name);
		if (go == null || !IsPressable("toggle", go))
			return;
		UIToggle toggle = go.GetComponent<UIToggle>();
		if (toggle == null)
		{
			Print("toggle: " + p_name + " is not a toggle");
			return;
		}
		UIEventHandler handler = Handler("toggle");
		if (handler == null)
			return;
		// The value is flipped before the handler is told, so the handler reads the new state, as
		// after a real toggle click.
		toggle.value = !toggle.value;
		handler.ToggleGameobject(go);
		Engine.Frame();
	}

	/// <summary>A horizontal drag of DX pixels; it starts on the level pages if they are in view.</summary>
	private static void Drag(string p_dx)
	{
		// The number is parsed first, so a malformed DX throws before any lookup.
		float dx = Number(p_dx);
		MainMenuUIEventHandler menu = MainMenuUIEventHandler.Instance;
		if (menu == null)
		{
			Print("drag: no level pages in this scene");
			return;
		}
		DragGesture gesture = new DragGesture();
		// The gesture starts on the chapter page only when that page is active in the hierarchy.
		// Otherwise StartSelection is null, which is a drag that began elsewhere.
		gesture.StartSelection = menu.chapter_page != null && menu.chapter_page.gameObject.activeInHierarchy ? menu.chapter_page.gameObject : null;
		gesture.DeltaMove = new Vector2(dx, 0f);
		// Delivered as an OnDrag message on the menu's own object, carrying a purely horizontal
		// delta of DX pixels.
		menu.gameObject.SendMessage("OnDrag", gesture);
		Engine.Frame();
	}

	/// <summary>A touch at world position (X, Y), held until release.</summary>
	private static void Press(string p_position)
	{
		// Splits on spaces and tabs and drops empty entries, so "1.5   -2" still yields exactly
		// two parts.
		string[] parts = p_position.Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length != 2)
		{
			Print("press: expected X Y (world units)");
			return;
		}
		if (Camera.main == null)
		{
			Print("press: no main camera in this scene");
			return;
		}
		// The world point at z 0 is turned into screen pixels through the main camera. The result
		// is kept for the matching release.
		_mouse = Camera.main.WorldToScreenPoint(new Vector3(Number(parts[0]), Number(parts[1]), 0f));
		Engine.SetMouse(_mouse, true);
		Engine.Frame();
		Engine.Frame();
	}

	private static void Release()
	{
		// Releases at the last pressed screen position; with no earlier press, that is the screen
		// origin.
		Engine.SetMouse(_mouse, false);
		Engine.Frame();
		Engine.Frame();
	}

	private static void Key(string p_key)
	{
		KeyCode key;
		// The match ignores case, so "escape" finds KeyCode.Escape. Enum.TryParse also accepts
		// plain numeric text.
		if (!System.Enum.TryParse(p_key, true, out key))
		{
			Print("key: unknown key " + p_key);
			return;
		}
		Engine.PressKey(key);
		Engine.Frame();
	}

	private static void Wait(string p_seconds)
	{
		float seconds = Number(p_seconds);
		// Zero or a negative count still runs a single frame, so "wait 0" steps once.
		if (seconds > 0f)
			Engine.Run(seconds);
		else
			Engine.Frame();
	}

	/// <summary>send OBJECT METHOD [ARG]: a message from the native plug-in (UnitySendMessage).</summary>
	private static void Send(string p_rest)
	{
		// At most three parts, so ARG keeps its inner spaces. For example, "UI OnText hello world"
		// gives "UI", "OnText" and "hello world", and the last part is trimmed below.
		string[] parts = p_rest.Split(new[] { ' ' }, 3, System.StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length < 2)
		{
			Print("send: expected OBJECT METHOD [ARG]");
			return;
		}
		// Unlike the other commands, this uses Unity's GameObject.Find, which returns only active
		// objects.
		GameObject go = GameObject.Find(parts[0]);
		if (go == null)
		{
			Print("send: no active object named " + parts[0]);
			return;
		}
		// The argument always arrives as a string, the only type a native UnitySendMessage
		// carries.
		if (parts.Length == 3)
			go.SendMessage(parts[1], parts[2].Trim());
		else
			go.SendMessage(parts[1]);
		Engine.Frame();
	}

	// ------------------------------------------------------------------ show

	private static string Join(List<string> p_items)
	{
		return p_items.Count == 0 ? "(none)" : string.Join(", ", p_items);
	}

	private static string Pos(Vector3 p_position)
	{
		// Two decimals in invariant culture, so (1.234, -5) prints "(1.23, -5.00)".
		return "(" + p_position.x.ToString("0.00", CultureInfo.InvariantCulture) + ", " + p_position.y.ToString("0.00", CultureInfo.InvariantCulture) + ")";
	}

	private static object PrivateField(object p_object, string p_name)
	{
		// Looks up an instance field, public or not, by name. If the field is absent, the result
		// is null, and the caller then prints an empty list instead of failing.
		FieldInfo field = p_object.GetType().GetField(p_name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		return field == null ? null : field.GetValue(p_object);
	}

	/// <summary>For a level button's label: " (locked)" or " (N stars)" when it has stars.</summary>
	private static string PickerState(GameObject p_label)
	{
		// Only labels whose parent carries a LevelPickerStatus, the level buttons, get a suffix.
		LevelPickerStatus picker = p_label.transform.parent != null ? p_label.transform.parent.GetComponent<LevelPickerStatus>() : null;
		if (picker == null)
			return string.Empty;
		// A visible lock wins over any stars.
		if (picker.lock_icon != null && picker.lock_icon.activeSelf)
			return " (locked)";
		int stars = 0;
		// Counts the active star objects. Two of three active gives " (2 stars)", and none gives
		// no suffix.
		foreach (GameObject star in picker.stars)
			if (star.activeSelf)
				stars++;
		return stars > 0 ? " (" + stars + " stars)" : string.Empty;
	}

	/// <summary>Prints the scene, its panels and labels, the game's state and the saved progress.</summary>
	public static void Show()
	{
		Print("scene: " + Application.loadedLevelName + (Time.timeScale == 0f ? " (paused)" : string.Empty));

		List<string> panels = new List<string>();
		List<string> labels = new List<string>();
		foreach (GameObject go in Engine.Objects)
		{
			if (!go.activeInHierarchy)
				continue;
			// Panels are TransitionWidgets not named "Button_…", which leaves out the side buttons
			// that are widgets too, plus the rate dialog's "DialogBox".
			if ((go.GetComponent<TransitionWidget>() != null && !go.name.StartsWith("Button_")) || go.name == "DialogBox")
				panels.Add(go.name);
			UILabel label = go.GetComponent<UILabel>();
			if (label != null)
			{
				// A button's label is named after its button.
				string name = go.name == "Label" && go.transform.parent != null ? go.transform.parent.name : go.name;
				labels.Add(name + "=\"" + (label.text ?? string.Empty).Replace("\n", "\\n") + "\"" + PickerState(go));
			}
		}
		Print("panels: " + Join(panels));
		Print("labels: " + Join(labels));

		// Game details only appear once a level is loaded; the menu shows just panels, labels and
		// progress.
		if (LevelLoad.Instance != null && LevelLoad.Instance.CurrentLevel != null)
			ShowGame();

		ShowProgress();
	}

	private static void ShowGame()
	{
		Level level = LevelLoad.Instance.CurrentLevel;
		Memory memory = Memory.Instance;
		if (memory != null)
			Print("level: " + (memory.GameMode == Memory.GAME_MODE.ARCADE ? "arcade " + memory.CurrentArcadeLevelId : "normal " + memory.CurrentLevelId) + ", time " + LevelLoad.Instance.LevelTime.ToString("0.0", CultureInfo.InvariantCulture) + " s");
		if (Score.Instance != null)
			Print("score: " + Score.Instance.TotalScore);
		Print("lives: " + level.RemainingLives + "/" + level.GetMaximumLives());

		if (Spline.Instance != null)
		{
			List<string> balls = new List<string>();
			foreach (SplineElement element in Spline.Instance.SplineElements)
				balls.Add("c" + element.GetColor() + "@" + element.SplinePosition.ToString("0.000", CultureInfo.InvariantCulture) + Pos(element.transform.position));
			Print("path: " + Spline.Instance.SplineElements.Count + " balls" + (balls.Count > 0 ? ": " + string.Join(" ", balls) : string.Empty));
		}

		if (FixedBase.Instance != null)
		{
			List<string> fixed_balls = new List<string>();
			foreach (FixedElement element in FixedBase.Instance.FixedElements)
				fixed_balls.Add("c" + element.GetColor() + "@" + Pos(element.transform.position));
			Print("fixed: " + FixedBase.Instance.FixedElements.Count + " balls" + (fixed_balls.Count > 0 ? ": " + string.Join(" ", fixed_balls) : string.Empty));
		}

		if (Cannon.Instance != null)
		{
			List<string> shots = new List<string>();
			// Each queued shot is a bonus type paired with a colour. A plain shot (NONE) prints as
			// its colour "cN"; any other shot prints the bonus name.
			List<Tuple<BonusHandler.BONUS_TYPE, int>> queue = PrivateField(Cannon.Instance, "next_bullets") as List<Tuple<BonusHandler.BONUS_TYPE, int>>;
			if (queue != null)
			{
				foreach (Tuple<BonusHandler.BONUS_TYPE, int> shot in queue)
					shots.Add(shot.First == BonusHandler.BONUS_TYPE.NONE ? "c" + shot.Second : shot.First.ToString());
			}
			Print("cannon: x " + Cannon.Instance.transform.position.x.ToString("0.00", CultureInfo.InvariantCulture) + ", queue " + Join(shots));
		}

		if (BonusHandler.Instance != null)
		{
			List<string> running = new List<string>();
			List<Bonus> bonuses = PrivateField(BonusHandler.Instance, "_bonuses") as List<Bonus>;
			if (bonuses != null)
			{
				foreach (Bonus bonus in bonuses)
					running.Add(bonus.Type + " " + Mathf.RoundToInt(bonus.DurationTimer.Completion * 100f) + "%");
			}
			List<string> pickups = new List<string>();
			foreach (GameObject go in Engine.Objects)
			{
				// Inactive objects and pickups already disposed are left out.
				BonusPickup pickup = go.activeInHierarchy ? go.GetComponent<BonusPickup>() : null;
				if (pickup != null && !pickup.Disposed)
					pickups.Add(pickup.Type + "@" + Pos(go.transform.position));
			}
			Print("bonuses: " + Join(running) + "; pickups: " + Join(pickups));
		}
	}

	private static void ShowProgress()
	{
		Memory memory = Memory.Instance;
		if (memory != null)
		{
			Print("progress: last level " + memory.LastLevelUnlocked + ", stars " + memory.Stars + ", high score " + memory.HighScore
				+ ", bubbles " + memory.BubblesDestroyed + ", levels complete " + memory.NbLevelsComplete
				+ ", music " + (memory.MusicEnabled ? "on" : "off") + ", sfx " + (memory.SfxEnabled ? "on" : "off"));
		}

		StringBuilder saved = new StringBuilder("saved:");
		// Only keys that exist are printed. These are read as ints, while "Stars" is read as a
		// string below.
		string[] int_keys = { "LastLevel", "HighScore", "BubblesDestroyed", "LevelsComplete", "Music", "SFX", "Ask4RateDisabled", "Ask4RateSeen", "ApplicationLaunches" };
		foreach (string key in int_keys)
		{
			if (PlayerPrefs.HasKey(key))
				saved.Append(" " + key + "=" + PlayerPrefs.GetInt(key));
		}
		if (PlayerPrefs.HasKey("Stars"))
			saved.Append(" Stars=" + PlayerPrefs.GetString("Stars"));
		Print(saved.ToString());
	}
}
