// The start's scenes and prefabs: what Unity's scene and prefab files would hold, built from the
// game's own components with the field values the inspector would hold. Art is a blank placeholder.
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Layer numbers shared by the prefabs' layers, the collision matrix in Register and the
	/// bullets' hit mask in BuildGame.
	/// </summary>
	public const int LayerBall = 8;
	public const int LayerFixedBall = 9;
	public const int LayerBullet = 10;
	public const int LayerBonus = 11;

	/// <summary>The prefabs that Pool hands out, by name.</summary>
	public static readonly string[] PoolPrefabs =
	{
		"Ball", "Bullet", "FixedBall", "BonusPickup", "Heatseek", "ScorePopup",
		"FX_Explosion", "FX_BombImpact", "FX_Miss", "FX_LaserImpact",
	};

	/// <summary>Every sound name the code plays ("loop_"/"music_" names are loops).</summary>
	public static readonly string[] SoundNames = BuildSoundNames();

	/// <summary>
	/// Sixteen fixed names plus numbered families: explose1–5, bb1–4 for level1, bb1–7 for level2
	/// and bb1–4 for level3. That makes 36 names in all.
	/// </summary>
	static string[] BuildSoundNames()
	{
		List<string> names = new List<string>
		{
			"loop_music_1", "loop_music_2",
			"sfx_ingame_bonus_canonshoot", "sfx_ingame_insertion", "sfx_ingame_protectionlaser",
			"sfx_ingame_bonus_laserexplose", "sfx_ingame_bonus_lasershoot_short", "sfx_ingame_launch",
			"sfx_ingame_wave", "sfx_ingame_points", "sfx_ingame_alarm_loop", "sfx_ingame_pause",
			"sfx_menu_click", "sfx_menu_level", "sfx_menu_next_page", "sfx_menu_back",
		};
		for (int i = 1; i <= 5; i++) names.Add("sfx_ingame_explose" + i);
		for (int i = 1; i <= 4; i++) names.Add("sfx_ingame_bb" + i + "_level1");
		for (int i = 1; i <= 7; i++) names.Add("sfx_ingame_bb" + i + "_level2");
		for (int i = 1; i <= 4; i++) names.Add("sfx_ingame_bb" + i + "_level3");
		return names.ToArray();
	}

	public static void Register()
	{
		// Each scene is registered with a name, a build index and a builder that creates its
		// objects when it loads.
		Engine.RegisterScene("Menu", 0, BuildMenu);
		Engine.RegisterScene("Loading", 1, BuildLoading);
		Engine.RegisterScene("Game", 2, BuildGame);

		// These names must match PoolPrefabs, since BuildGame fetches each pool prefab through
		// Engine.GetPrefab by that name.
		Engine.RegisterPrefab("Ball", BuildBall);
		Engine.RegisterPrefab("Bullet", BuildBullet);
		Engine.RegisterPrefab("FixedBall", BuildFixedBall);
		Engine.RegisterPrefab("BonusPickup", BuildBonusPickup);
		Engine.RegisterPrefab("Heatseek", BuildHeatseek);
		Engine.RegisterPrefab("ScorePopup", BuildScorePopup);
		Engine.RegisterPrefab("FX_Explosion", () => BuildEffect("FX_Explosion"));
		Engine.RegisterPrefab("FX_BombImpact", () => BuildEffect("FX_BombImpact"));
		Engine.RegisterPrefab("FX_Miss", () => BuildEffect("FX_Miss"));
		Engine.RegisterPrefab("FX_LaserImpact", () => BuildEffect("FX_LaserImpact"));
		Engine.RegisterPrefab("Levels/TestPlay", BuildTestPlay);

		// The project's layer collision matrix: shots pass through each other and through the
		// falling pickups; balls, fixed balls and pickups do not touch one another.
		Physics2D.IgnoreLayerCollision(LayerBullet, LayerBullet);
		// Bullets pass through each other and the pickups but still meet balls and fixed balls.
		Physics2D.IgnoreLayerCollision(LayerBullet, LayerBonus);
		// The inner loop starts at j = i, so same-layer pairs are included. That gives six calls:
		// ball–ball, ball–fixed, ball–bonus, fixed–fixed, fixed–bonus and bonus–bonus.
		int[] still = { LayerBall, LayerFixedBall, LayerBonus };
		for (int i = 0; i < still.Length; i++)
			for (int j = i; j < still.Length; j++)
				Physics2D.IgnoreLayerCollision(still[i], still[j]);
	}

	/// <summary>A fresh engine with the scenes registered and the Menu loaded (no frame run yet).</summary>
	public static void Start()
	{
		// The reset comes first so the registrations below go into the fresh engine.
		Engine.Reset();
		Register();
		Engine.LoadScene("Menu");
	}

	/// <summary>
	/// Start, one frame of the Menu, then straight into the Game scene with level p_level (0-based)
	/// as the Loading scene would, and one frame of it.
	/// </summary>
	public static void StartGame(int p_level)
	{
		Start();
		// Memory.Instance is used only after a Menu frame has run; the Memory object is built by
		// the Menu scene.
		Engine.Frame();
		Memory.Instance.SetLevel(p_level);
		Engine.LoadScene("Game");
		Engine.Frame();
	}

	/// <summary>As StartGame, with a random arcade level (Memory.NextArcadeLevel).</summary>
	public static void StartArcade()
	{
		Start();
		Engine.Frame();
		// The arcade path picks its level through Memory.NextArcadeLevel instead of SetLevel;
		// everything else matches StartGame.
		Memory.Instance.NextArcadeLevel();
		Engine.LoadScene("Game");
		Engine.Frame();
	}

	// ------------------------------------------------------------------ helpers

	/// <summary>A named object, under p_parent if given, at the local position.</summary>
	public static GameObject Obj(string p_name, GameObject p_parent = null, float p_x = 0f, float p_y = 0f, float p_z = 0f)
	{
		GameObject go = new GameObject(p_name);
		if (p_parent != null)
			go.transform.SetParent(p_parent.transform, false);
		go.transform.localPosition = new Vector3(p_x, p_y, p_z);
		return go;
	}

	/// <summary>A named child holding a new component T.</summary>
	public static T Add<T>(string p_name, GameObject p_parent = null) where T : Component
	{
		return Obj(p_name, p_parent).AddComponent<T>();
	}

	/// <summary>A blank placeholder sprite (64 px at 128 px per unit).</summary>
	public static Sprite Blank(string p_name)
	{
		// A 64 px square at 128 px per unit is half a world unit wide, pivoted at its centre.
		Sprite sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 128);
		sprite.name = p_name;
		return sprite;
	}

	static SpriteRenderer SpriteChild(string p_name, GameObject p_parent, string p_sprite = null)
	{
		SpriteRenderer renderer = Add<SpriteRenderer>(p_name, p_parent);
		// The sprite takes p_sprite as its name, or the object's name when none is given.
		renderer.sprite = Blank(p_sprite ?? p_name);
		return renderer;
	}

	static ParticleSystem Particles(string p_name, GameObject p_parent, bool p_play_on_awake = false)
	{
		ParticleSystem particles = Add<ParticleSystem>(p_name, p_parent);
		particles.playOnAwake = p_play_on_awake;
		return particles;
	}

	static Camera MainCamera()
	{
		// Ten units behind the z 0 plane. An orthographic size of 6.4 is half the view height, so
		// the view is 12.8 units tall.
		GameObject go = Obj("Main Camera", null, 0f, 0f, -10f);
		go.tag = "MainCamera";
		Camera camera = go.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 6.4f;
		return camera;
	}

	static void FontManagerObject()
	{
		FontManager fonts = Add<FontManager>("FontManager");
		fonts.SystemFont = new Font("SystemFont");
		// The font's material is built with a null shader.
		fonts.SystemFont.material = new Material((Shader)null);
		fonts.SystemFont.material.name = "SystemFont Material";
	}

	static void SoundManagerObject()
	{
		GameObject go = Obj("SoundManager");
		SoundManager sounds = go.AddComponent<SoundManager>();
		sounds.left_speaker = Obj("LeftSpeaker", go, -3f, 0f, 0f);
		sounds.right_speaker = Obj("RightSpeaker", go, 3f, 0f, 0f);
		sounds.toLoad = new List<AudioClip>();
		sounds.listLoop = new List<Sound>();
		sounds.listOneShot = new List<Sound>();
		foreach (string name in SoundNames)
		{
			// Whether a sound loops is decided by its name prefix alone.
			bool loop = name.StartsWith("loop_") || name.StartsWith("music_");
			// Music lasts a minute, effects half a second (silent placeholders).
			AudioClip clip = AudioClip.Create(name, loop ? 44100 * 60 : 22050, 1, 44100, false);
			sounds.toLoad.Add(clip);
			// Loops start at SoundManager.music_base_volume and one-shots at full volume. Each
			// clip goes both to toLoad and to the matching list.
			Sound sound = new Sound { clip = clip, loop = loop, volume = loop ? SoundManager.music_base_volume : 1f };
			(loop ? sounds.listLoop : sounds.listOneShot).Add(sound);
		}
		// Two looping sources and eight one-shot sources, one for each allowed simultaneous
		// one-shot.
		sounds.MAX_SOUND_ONESHOT = 8;
		sounds.audioSourcesLoop = Sources(go, 2);
		sounds.audioSourcesOneShot = Sources(go, sounds.MAX_SOUND_ONESHOT);
		// Channel 0: bomb impacts, 1: menu clicks, 2: level picks.
		sounds.cooldownChannelsDuration = new List<float> { 0.1f, 0.1f, 0.1f };
	}

	static AudioSource[] Sources(GameObject p_object, int p_count)
	{
		AudioSource[] sources = new AudioSource[p_count];
		for (int i = 0; i < p_count; i++)
		{
			sources[i] = p_object.AddComponent<AudioSource>();
			// Sources stay silent until the SoundManager plays on them.
			sources[i].playOnAwake = false;
		}
		return sources;
	}

	/// <summary>An NGUI label; with p_translate its text is a text key that BaseUILabelTranslation translates.</summary>
	static UILabel Label(string p_name, GameObject p_parent, string p_text, bool p_translate = true)
	{
		UILabel label = Add<UILabel>(p_name, p_parent);
		label.text = p_text;
		// Untranslated labels keep their literal text, such as the score "0" or a level number.
		if (p_translate)
			label.gameObject.AddComponent<BaseUILabelTranslation>();
		return label;
	}

	/// <summary>An NGUI button (collider + UIButton) with its translated label named "Label".</summary>
	static GameObject Button(string p_name, GameObject p_parent, string p_key = null)
	{
		GameObject go = Obj(p_name, p_parent);
		// The collider is what Commands.IsPressable checks to decide whether a press is ignored.
		go.AddComponent<Collider>();
		go.AddComponent<UIButton>();
		if (p_key != null)
			Label("Label", go, p_key);
		return go;
	}

	/// <summary>A button whose click sends p_method to p_target (NGUI's UIButtonMessage).</summary>
	static GameObject TargetButton(string p_name, GameObject p_parent, string p_key, GameObject p_target, string p_method)
	{
		GameObject go = Button(p_name, p_parent, p_key);
		ButtonTarget target = go.AddComponent<ButtonTarget>();
		target.target = p_target;
		target.method = p_method;
		return go;
	}

	static UIToggle Toggle(string p_name, GameObject p_parent, string p_key)
	{
		GameObject go = Button(p_name, p_parent, p_key);
		return go.AddComponent<UIToggle>();
	}

	/// <summary>
	/// Makes p_object a sliding widget: an idle tween whose end commits the transition, as the
	/// scene hooks TransitionWidget.CommitTransition to the tween's On Finished.
	/// </summary>
	static TransitionWidget Widget(GameObject p_object)
	{
		UITweener tween = p_object.AddComponent<UITweener>();
		// Disabled, so the tween stays idle until something starts it.
		tween.enabled = false;
		tween.duration = 0.3f;
		TransitionWidget widget = p_object.AddComponent<TransitionWidget>();
		// When the tween finishes, the widget commits its transition.
		tween.onFinished += widget.CommitTransition;
		return widget;
	}

	static TransitionWidget Panel(string p_name, GameObject p_parent)
	{
		return Widget(Obj(p_name, p_parent));
	}

	static UITweener IdleTween(GameObject p_object, float p_duration)
	{
		UITweener tween = p_object.AddComponent<UITweener>();
		tween.enabled = false;
		tween.duration = p_duration;
		return tween;
	}

	/// <summary>The rate dialog (hidden by its own Awake); its buttons answer it by message.</summary>
	static DialogBoxDemoControlScript RateDialog(GameObject p_parent)
	{
		// The dialog root carries the script, and its "DialogBox" child holds the labels and
		// buttons. Each button sends its answer to the root.
		GameObject go = Obj("Ask4Rate", p_parent);
		GameObject box = Obj("DialogBox", go);
		Label("Label_RateTitle", box, "res_rate_title");
		Label("Label_RateMessage", box, "res_rate_message");
		TargetButton("Button_Rate_Yes", box, "res_rate_yes", go, "OnYes");
		TargetButton("Button_Rate_Later", box, "res_rate_later", go, "OnLater");
		TargetButton("Button_Rate_Never", box, "res_rate_never", go, "OnNever");
		DialogBoxDemoControlScript dialog = go.AddComponent<DialogBoxDemoControlScript>();
		dialog.dialog_box = box;
		return dialog;
	}

	// ------------------------------------------------------------------ scenes

	static void BuildMenu()
	{
		Add<TimeHelper>("TimeHelper");
		MainCamera();
		FontManagerObject();
		SoundManagerObject();
		Add<PluginScript>("PluginScript");
		Add<CloudManager>("CloudManager");
		Add<InAppManager>("InAppManager");
		Add<MyEventHandler>("MyEventHandler");
		Add<AppOfTheDayU5>("AppOfTheDay");

		GameObject ui = Obj("UI");

		// Group 00 (one in view at a time): main menu, level select, settings, quit. Group 01: the
		// main menu's two button sets, which sit inside the main menu panel.
		TransitionWidget main_menu = Panel("Panel_00_MainMenu", ui);
		Label("Label_Title", main_menu.gameObject, "app_name");
		// The ad banner's area: 320 dp wide whatever the display density.
		Add<UIStretch>("Banner", main_menu.gameObject).gameObject.AddComponent<SquareSize>();
		TransitionWidget general_buttons = Panel("Panel_01_GeneralButtons", main_menu.gameObject);
		Button("Button_PLAY", general_buttons.gameObject, "res_play");
		Button("Button_SETTINGS", general_buttons.gameObject, "res_settings");
		TransitionWidget game_buttons = Panel("Panel_01_GameButtons", main_menu.gameObject);
		Button("Button_PLAY_NORMAL", game_buttons.gameObject, "res_mode_challenge");
		Button("Button_PLAY_ARCADE", game_buttons.gameObject, "res_mode_arcade");
		Button("Button_BACK", game_buttons.gameObject, "res_close");

		TransitionWidget level_select = Panel("Panel_00_LevelSelect", ui);
		Label("Label_LevelSelect", level_select.gameObject, "res_level_select");
		GameObject page = Obj("ChapterPage", level_select.gameObject);
		ChapterPage chapter_page = page.AddComponent<ChapterPage>();
		chapter_page.label_chapter = Label("Label_Chapter", page, "", false);
		chapter_page.drag_threshold = 100f;
		UIGrid grid = Add<UIGrid>("Grid", page);
		// This level button is a template, deactivated below and handed to the menu as
		// model_level_pick_button.
		GameObject model = Button("Button_Level_Pick", level_select.gameObject);
		LevelPickerStatus picker = model.AddComponent<LevelPickerStatus>();
		picker.label_level = Label("Label", model, "1", false);
		// Three star objects; Commands.PickerState counts how many are active.
		picker.stars = new List<GameObject> { Obj("Star_1", model), Obj("Star_2", model), Obj("Star_3", model) };
		picker.lock_icon = Obj("Lock", model);
		picker.selected_feedback = Obj("Selected", model);
		model.SetActive(false);
		GameObject feedback = Obj("SelectFeedback", level_select.gameObject);
		// A second camera shows the level pages' area, between its two markers.
		UIViewport pages_view = Add<Camera>("Camera_LevelPages").gameObject.AddComponent<UIViewport>();
		pages_view.topLeft = Obj("Pages_TopLeft", level_select.gameObject, -3f, 3f).transform;
		pages_view.bottomRight = Obj("Pages_BottomRight", level_select.gameObject, 3f, -3f).transform;
		Button("Button_PREVIOUS_CHAPTER", level_select.gameObject);
		Button("Button_NEXT_CHAPTER", level_select.gameObject);
		Button("Button_LEVEL_START", level_select.gameObject, "res_start");
		Button("Button_BACK", level_select.gameObject, "res_close");

		TransitionWidget settings = Panel("Panel_00_Settings", ui);
		Label("Label_Settings", settings.gameObject, "res_settings");
		UIToggle toggle_music = Toggle("Toggle_Music", settings.gameObject, "res_music");
		UIToggle toggle_sfx = Toggle("Toggle_Sfx", settings.gameObject, "res_sfx");
		Button("Button_ABOUT", settings.gameObject, "res_about");
		GameObject restore_purchases = Button("Button_RESTORE_PURCHASES", settings.gameObject, "res_restore_purchases");
		Button("Button_NEWS", settings.gameObject, "res_news");
		Button("Button_PRIVACY_POLICY", settings.gameObject, "res_privacy_policy");
		Button("Button_BACK", settings.gameObject, "res_close");

		TransitionWidget quit = Panel("Panel_00_Quit", ui);
		Label("Label_Quit", quit.gameObject, "res_quit_question");
		Button("Button_QUIT_YES", quit.gameObject, "res_yes");
		Button("Button_QUIT_NO", quit.gameObject, "res_no");
		Button("Button_OTHER_GAMES", quit.gameObject, "res_other_games");

		TransitionWidget about = Panel("Container_About", ui);
		UILabel label_about = Label("Label_About", about.gameObject, "res_about_text");
		Button("Button_CLOSE_ABOUT", about.gameObject, "res_close");

		TransitionWidget locked = Panel("Container_Lock", ui);
		Label("Label_Locked", locked.gameObject, "res_locked");

		TransitionWidget google = Panel("Container_Google", ui);
		UILabel label_google = Label("Label_GoogleConnection", google.gameObject, "res_google_connect");
		Button("Button_GOOGLE_CONNECTION", google.gameObject);
		GameObject achievements = Button("Button_GOOGLE_ACHIEVEMENTS", google.gameObject, "res_achievements");
		GameObject leaderboards = Button("Button_GOOGLE_LEADERBOARDS", google.gameObject, "res_leaderboards");
		Button("Button_GOOGLE_CLOSE", google.gameObject, "res_close");
		// The Google container starts inactive.
		google.gameObject.SetActive(false);

		// The side buttons slide in one by one (left) or together (right).
		List<TransitionWidget> side = new List<TransitionWidget>
		{
			Widget(Button("Button_MORE_GAMES", ui, "res_more_games")),
			Widget(Button("Button_GAMECENTER", ui, "res_google_play")),
			Widget(Button("Button_FACEBOOK", ui)),
			Widget(Button("Button_SHARE", ui, "res_share_button")),
			Widget(Button("Button_GOTD", ui)),
		};
		// Button_GOTD gets a ClickAotD, which Commands.Click also calls when that button is
		// clicked.
		side[4].gameObject.AddComponent<ClickAotD>();
		// Button_GAMECENTER's icon sprite, handed to the menu as gamecenter_button_sprite.
		UISprite gamecenter_sprite = Add<UISprite>("Icon", side[1].gameObject);
		List<TransitionWidget> right_side = new List<TransitionWidget>
		{
			Widget(Button("Button_REMOVE_ADS", ui)),
			Widget(Button("Button_NEWSLETTER", ui, "res_newsletter")),
		};

		// Out of view until they slide in.
		foreach (TransitionWidget widget in side)
			widget.gameObject.SetActive(false);
		foreach (TransitionWidget widget in right_side)
			widget.gameObject.SetActive(false);

		DialogBoxDemoControlScript ask4rate = RateDialog(ui);

		MainMenuUIEventHandler menu = ui.AddComponent<MainMenuUIEventHandler>();
		menu.panel_main_menu = main_menu;
		menu.panel_level_select = level_select;
		menu.panel_settings = settings;
		menu.panel_quit = quit;
		menu.panel_gamebuttons = game_buttons;
		menu.panel_generalbuttons = general_buttons;
		menu.container_about = about;
		menu.container_lock = locked;
		menu.container_google = google;
		menu.remove_ads = right_side[0].gameObject;
		menu.restore_purchases = restore_purchases;
		menu.label_google_connection = label_google;
		menu.buttons_google_actions = new List<UIButton> { achievements.GetComponent<UIButton>(), leaderboards.GetComponent<UIButton>() };
		menu.gamecenter_button_sprite = gamecenter_sprite;
		menu.level_select_feedback = IdleTween(feedback, 0.2f);
		menu.chapter_label_alpha = IdleTween(chapter_page.label_chapter.gameObject, 0.2f);
		menu.chapter_page = chapter_page;
		menu.side_panel_buttons = side;
		menu.right_side_panel_buttons = right_side;
		menu.level_pick_grid = grid;
		menu.model_level_pick_button = model;
		menu.toggle_music = toggle_music;
		menu.toggle_sfx = toggle_sfx;
		// The Game Center and Remove Ads buttons.
		menu.amazon_disabled_objects = new List<GameObject> { side[1].gameObject, right_side[0].gameObject };
		menu.ask4rate = ask4rate;
		menu.labelAbout = label_about;

		// Memory wakes last: its Awake reads MainMenuUIEventHandler.Instance.
		GameObject memory = Obj("Memory");
		memory.tag = "Memory";
		Memory memory_component = memory.AddComponent<Memory>();
		// No levels are auto-unlocked, and saved PlayerPrefs are kept when Memory loads.
		memory_component.AutoUnlockToLevel = 0;
		memory_component.ResetPlayerprefsOnLoad = false;
	}

	static void BuildLoading()
	{
		Add<TimeHelper>("TimeHelper");
		MainCamera();
		FontManagerObject();

		GameObject target = Obj("Target");
		SpriteChild("Sprite", target, "spr_loading_target");
		ParticleSystem sub_system = Particles("Particles", target);
		// Starts the loading particles 0.25 s late, on a timer that ignores Time.timeScale.
		ParticleDelay delay = sub_system.gameObject.AddComponent<ParticleDelay>();
		delay.Delay = 0.25f;
		delay.IgnoreTimeScale = true;

		GameObject ui = Obj("UI");
		UILabel label = Label("Label_Loading", ui, "res_loading");
		UITweener label_tween = IdleTween(label.gameObject, 0.5f);
		UITweener target_tween = IdleTween(target, 0.5f);
		UILabel tip = Label("Label_Tip", ui, "");
		tip.gameObject.AddComponent<Tips>();

		Loading loading = Add<Loading>("Loading");
		loading.Target = target;
		// Both idle tweens, the label's and the target's, last 0.5 s each.
		loading.LoadingTweens = new List<UITweener> { label_tween, target_tween };
		loading.LoadingLabel = label;
		loading.SubSystem = sub_system;
	}

	static void BuildGame()
	{
		Add<TimeHelper>("TimeHelper");
		Camera camera = MainCamera();
		ScreenShake shake = camera.gameObject.AddComponent<ScreenShake>();
		// A 0.2-unit shake, 0.04 s per movement, repeated six times.
		shake.shake_range = 0.2f;
		shake.shake_duration = 0.04f;
		shake.shake_occurrences = 6;
		FontManagerObject();
		SoundManagerObject();

		// The level root: LevelLoad finds the TextureLoader under it. LevelLoad itself is added
		// last, since its Awake loads the level into everything else.
		GameObject level = Obj("Level");
		TextureLoader textures = Add<TextureLoader>("TextureLoader", level);
		// Six ball colours; nb_colors follows the list, so it is 6.
		textures.colors = new List<Color>
		{
			new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.8f, 0.2f), new Color(0.2f, 0.4f, 0.9f),
			new Color(0.95f, 0.85f, 0.2f), new Color(0.7f, 0.3f, 0.85f), new Color(1f, 0.55f, 0.1f),
		};
		// A separate copy, so changes to one list do not reach the other.
		textures.textures_colors = new List<Color>(textures.colors);
		textures.nb_colors = textures.colors.Count;
		textures.base_sprite = Blank("spr_ball");
		textures.bomb_sprite = Blank("spr_bomb");
		textures.missile_sprite = Blank("spr_missile");
		textures.eye_blink = new[] { Blank("spr_eyes_open"), Blank("spr_eyes_half"), Blank("spr_eyes_closed") };
		textures.eye_blink_animal = new[] { Blank("spr_eyes_animal_open"), Blank("spr_eyes_animal_half"), Blank("spr_eyes_animal_closed") };
		// The first slot is left empty; the other four are the pickup sprites.
		textures.bonus_pickup_sprites = new[] { null, Blank("spr_pickup_bomb"), Blank("spr_pickup_laser"), Blank("spr_pickup_color"), Blank("spr_pickup_time_stop") };

		LayerHelper layers = Add<LayerHelper>("LayerHelper");
		// Bits 8 and 9: 256 + 512 = 768, so bullets test hits against balls and fixed balls only.
		layers.bullet_hit_mask = (1 << LayerBall) | (1 << LayerFixedBall);

		Pool pool = Add<Pool>("Pool");
		pool.prefabs = new List<GameObject>();
		// Pool's prefab list follows PoolPrefabs order.
		foreach (string name in PoolPrefabs)
			pool.prefabs.Add(Engine.GetPrefab(name));

		Add<BonusHandler>("BonusHandler");

		GameObject spline_object = Obj("Spline");
		RageSpline rage_spline = spline_object.AddComponent<RageSpline>();
		Spline spline = spline_object.AddComponent<Spline>();
		// Spline and RageSpline share one object.
		spline.rage_spline = rage_spline;

		Add<FixedBase>("FixedBase");

		// Walls beyond the view: any trigger consumes a bullet, so shots that miss end there.
		Wall("Wall_Top", 0f, 6.4f + 2f + 20f);
		// Centre x = -25.1, so the radius-20 circle ends at x = -5.1, 1.5 units beyond -3.6. The
		// right wall mirrors it.
		Wall("Wall_Left", -3.6f - 1.5f - 20f, 0f);
		Wall("Wall_Right", 3.6f + 1.5f + 20f, 0f);

		GameObject ui = Obj("UI");
		TransitionWidget ingame = Panel("Panel_00_InGame", ui);
		Button("Button_PAUSE", ingame.gameObject);
		UILabel label_score = Label("Label_Score", ingame.gameObject, "0", false);
		UILabel label_lives = Label("Label_Lives", ingame.gameObject, "", false);
		GameObject health_bar = Obj("HealthBar", ingame.gameObject);
		Transform health_bar_mask = Obj("HealthBarMask", health_bar).transform;
		// An x scale of 0 starts the health bar empty.
		health_bar_mask.localScale = new Vector3(0f, 1f, 1f);
		List<UISprite> bullet_previews_ui = new List<UISprite>();
		List<UISprite> bonus_previews_ui = new List<UISprite>();
		// Three UI preview slots for shots and three for bonuses, matching the three in-game
		// previews BuildCannon makes.
		for (int i = 0; i < 3; i++)
		{
			bullet_previews_ui.Add(Add<UISprite>("Preview_UI_" + i, ingame.gameObject));
			bonus_previews_ui.Add(Add<UISprite>("BonusPreview_UI_" + i, ingame.gameObject));
		}

		TransitionWidget pause = Panel("Panel_00_Pause", ui);
		Label("Label_Pause", pause.gameObject, "res_pause");
		Button("Button_RESUME", pause.gameObject, "res_resume");
		Button("Button_RESTART", pause.gameObject, "res_restart");
		Button("Button_HOME_LEVEL_SELECT", pause.gameObject, "res_home_level_select");
		Button("Button_HOME_MAIN_MENU", pause.gameObject, "res_home_main_menu");
		UIToggle toggle_music = Toggle("Toggle_Music", pause.gameObject, "res_music");
		UIToggle toggle_sfx = Toggle("Toggle_Sfx", pause.gameObject, "res_sfx");

		TransitionWidget gameover = Panel("Panel_00_GameOver", ui);
		Label("Label_GameOver", gameover.gameObject, "res_game_over");
		UILabel label_gameover_score = Label("Label_GameOverScore", gameover.gameObject, "0", false);
		Button("Button_RESTART", gameover.gameObject, "res_restart");
		Button("Button_HOME_LEVEL_SELECT", gameover.gameObject, "res_home_level_select");

		TransitionWidget goodjob = Panel("Panel_00_GoodJob", ui);
		Label("Label_GoodJob", goodjob.gameObject, "res_good_job");
		UILabel label_goodjob_score = Label("Label_GoodJobScore", goodjob.gameObject, "0", false);
		List<GameObject> goodjob_stars = new List<GameObject> { Obj("Star_1", goodjob.gameObject), Obj("Star_2", goodjob.gameObject), Obj("Star_3", goodjob.gameObject) };
		Button("Button_NEXT_LEVEL", goodjob.gameObject, "res_next_level");
		Button("Button_RESTART", goodjob.gameObject, "res_restart");
		Button("Button_HOME_LEVEL_SELECT", goodjob.gameObject, "res_home_level_select");

		TransitionWidget[] tutorials = new TransitionWidget[4];
		string[] letters = { "A", "B", "C", "D" };
		// Tutorials A to D, with label keys res_tutorial_a to res_tutorial_d.
		for (int i = 0; i < 4; i++)
		{
			tutorials[i] = Panel("Panel_01_Tutorial" + letters[i], ui);
			Label("Label_Tutorial" + letters[i], tutorials[i].gameObject, "res_tutorial_" + letters[i].ToLower());
			Button("Button_NEXT_TUT", tutorials[i].gameObject, "res_next");
		}

		// The wooden sign that shows the lives and shakes when one is lost.
		GameObject sign = Obj("Sign", null, 2.6f, -5.6f, 0f);
		SpriteChild("Board", sign, "spr_sign");
		Rotation sign_rotation = sign.AddComponent<Rotation>();
		// The sign rocks around the y axis by 0.25, over 0.2 s, three times.
		sign_rotation.direction = new Vector3(0f, 0.25f, 0f);
		sign_rotation.duration = 0.2f;
		sign_rotation.occurrences = 3;
		TextMesh lives_text = Add<TextMesh>("LivesText", sign);
		lives_text.gameObject.AddComponent<MeshRenderer>();
		// Sorting order 10 draws the lives text over the sign's board.
		lives_text.gameObject.AddComponent<RendererSortingOrder>().sorting_order = 10;

		DialogBoxDemoControlScript ask4rate = RateDialog(ui);

		InGameUIEventHandler handler = ui.AddComponent<InGameUIEventHandler>();
		handler.panel_ingame = ingame;
		handler.panel_pause = pause;
		handler.panel_gameover = gameover;
		handler.panel_goodjob = goodjob;
		handler.panel_tutorial_a = tutorials[0];
		handler.panel_tutorial_b = tutorials[1];
		handler.panel_tutorial_c = tutorials[2];
		handler.panel_tutorial_d = tutorials[3];
		handler.label_gameover_score = label_gameover_score;
		handler.label_goodjob_score = label_goodjob_score;
		handler.goodjob_stars = goodjob_stars;
		handler.health_bar_mask = health_bar_mask;
		handler.lives_text_mesh = lives_text;
		handler.lives_label = label_lives;
		handler.sign_rotation = sign_rotation;
		handler.toggle_music = toggle_music;
		handler.toggle_sfx = toggle_sfx;
		handler.ask4rate = ask4rate;

		Score score = Add<Score>("Score");
		score.text_total_score = label_score;
		score.base_value_per_ball = 10;
		score.base_value_bonus_per_extra_ball = 10;
		score.max_bonus_per_extra_ball = 5;
		score.base_value_bonus_threshold = 3;
		score.chain_multiplier = 1f;
		score.max_chains = 10f;
		score.popup_time_to_live = 1f;
		score.bonus_chain_cooldown = 0.75f;
		score.group_explosion_cooldown = 0.1f;
		score.bonus_gauge_progress_timeout = 5f;
		score.bonus_gauge_progress_decay = 0.1f;
		// Six bonus gauge targets, rising from 200 to 700 in steps of 100.
		score.bonus_gauge_targets = new List<float> { 200f, 300f, 400f, 500f, 600f, 700f };
		score.bonus_gauge_target_decay = 0.005f;

		BuildCannon(bullet_previews_ui, bonus_previews_ui);

		PlayerInputs inputs = Add<PlayerInputs>("PlayerInputs");
		// The pause button's corner does not move the cannon.
		inputs.TouchDeadZone = new Bounds(new Vector3(3f, 5.8f, 0f), new Vector3(1.2f, 1.2f, 100f));

		BuildWeather();

		// Added last; its Awake loads the level into the objects built above.
		LevelLoad level_load = level.AddComponent<LevelLoad>();
		level_load.startup_delay = 1f;
		level_load.min_nb_colors = 3;
		level_load.max_nb_colors = 6;
		// Three steps between the minimum of 3 colours and the maximum of 6.
		level_load.steps_nb_colors = new List<int> { 60, 120, 180 };
		level_load.min_speed = 0.4f;
		level_load.max_speed = 1.0f;
		level_load.dur_speed = 300f;
		level_load.min_wave_delay = 2f;
		level_load.max_wave_delay = 6f;
		level_load.dur_wave_delay = 300f;
		level_load.min_wave_length = 10;
		level_load.max_wave_length = 30;
		level_load.dur_wave_length = 300;
		level_load.min_score = 1f;
		level_load.max_score = 3f;
		level_load.dur_score = 300f;
		// Three star objectives: 0.3, 0.6 and 1.0.
		level_load.stars_objectives = new List<float> { 0.3f, 0.6f, 1.0f };
	}

	static void Wall(string p_name, float p_x, float p_y)
	{
		// A large trigger circle, radius 20, centred so only its edge reaches near the view.
		CircleCollider2D wall = Obj(p_name, null, p_x, p_y, 0f).AddComponent<CircleCollider2D>();
		wall.isTrigger = true;
		wall.radius = 20f;
	}

	static void BuildCannon(List<UISprite> p_bullet_previews_ui, List<UISprite> p_bonus_previews_ui)
	{
		// The cannon sits at y -5, near the bottom of the 6.4-unit half-height view.
		GameObject go = Obj("Cannon", null, 0f, -5f, 0f);
		SpriteChild("Body", go, "spr_cannon");
		Rigidbody2D body = go.AddComponent<Rigidbody2D>();
		body.isKinematic = true;
		body.gravityScale = 0f;
		// Catches the falling pickups; kept clear of the fire point so shots do not touch it.
		CircleCollider2D collider = go.AddComponent<CircleCollider2D>();
		collider.isTrigger = true;
		// The trigger reaches 0.5 units up, and the fire point is at 1, so there is half a unit of
		// clearance.
		collider.radius = 0.5f;

		Cannon cannon = go.AddComponent<Cannon>();
		cannon.fire_point = Obj("FirePoint", go, 0f, 1f, 0f);
		// The cannon fires straight up at 10 units a second, with a 0.5 s cooldown between shots.
		cannon.fire_direction = Vector3.up;
		cannon.fire_speed = 10f;
		cannon.fire_cooldown = 0.5f;
		cannon.line_of_sight = Sight("LineOfSight", cannon.fire_point);
		// One main sight line and two side lines, all children of the fire point.
		cannon.side_lines_of_sight = new List<LineOfSight> { Sight("LineOfSight_Left", cannon.fire_point), Sight("LineOfSight_Right", cannon.fire_point) };

		// Preview 0 is the loaded shot at the fire point; the next ones wait beside the cannon.
		Vector3[] places = { new Vector3(0f, 1f, -0.1f), new Vector3(-0.8f, -0.2f, 0f), new Vector3(-1.4f, -0.2f, 0f) };
		cannon.bullet_previews_ig = new List<SpriteRenderer>();
		cannon.bonus_previews_ig = new List<SpriteRenderer>();
		for (int i = 0; i < places.Length; i++)
		{
			// The shot and bonus previews for each index share one position.
			SpriteRenderer bullet = SpriteChild("Preview_" + i, go, "spr_ball");
			bullet.transform.localPosition = places[i];
			cannon.bullet_previews_ig.Add(bullet);
			SpriteRenderer bonus = SpriteChild("BonusPreview_" + i, go, "spr_bomb");
			bonus.transform.localPosition = places[i];
			cannon.bonus_previews_ig.Add(bonus);
		}
		cannon.bullet_previews_ui = p_bullet_previews_ui;
		cannon.bonus_previews_ui = p_bonus_previews_ui;

		cannon.bolt_particles = Particles("Bolt", cannon.fire_point);
		// The preview bolt plays on awake; the firing bolt does not.
		cannon.preview_bolt_particles = Particles("PreviewBolt", cannon.fire_point, true);
		cannon.missile_load = Obj("MissileLoad", cannon.fire_point);
		cannon.missile_load_sprite_renderer = SpriteChild("Missile", cannon.missile_load, "spr_missile");
	}

	static LineOfSight Sight(string p_name, GameObject p_parent)
	{
		GameObject go = Obj(p_name, p_parent);
		LineOfSight sight = go.AddComponent<LineOfSight>();
		sight.element_width = 0.6f;
		sight.outline_width = 0.06f;
		sight.line_renderer_left = Add<LineRenderer>("Left", go);
		sight.line_renderer_right = Add<LineRenderer>("Right", go);
		sight.line_renderer_inside = Add<LineRenderer>("Inside", go);
		return sight;
	}

	static void BuildWeather()
	{
		GameObject go = Obj("Weather");
		Weather weather = go.AddComponent<Weather>();
		weather.CloudsProbability = 0.5f;
		weather.WindProbability = 0.5f;
		weather.WindAmplitude = 0.3f;
		weather.Clouds = new List<GameObject>();
		for (int i = 0; i < 2; i++)
		{
			// For i = 0 the cloud is at y 4.5 and starts at x -6; for i = 1 it is at y 2.0 and
			// starts at x 0. Both head to x 6 and reset to -6.
			float y = 4.5f - 2.5f * i;
			GameObject cloud = Obj("Cloud_" + i, go);
			cloud.AddComponent<SpriteRenderer>().sprite = Blank("spr_cloud");
			WaypointFollow follow = cloud.AddComponent<WaypointFollow>();
			follow.Waypoints = new List<Vector3> { new Vector3(-6f + 6f * i, y, 5f), new Vector3(6f, y, 5f) };
			follow.ResetXPos = -6f;
			follow.Speed = 0.3f;
			follow.SpeedRange = 0.1f;
			follow.HoverIntensity = 0.1f;
			follow.HoverDuration = 3f;
			weather.Clouds.Add(cloud);
		}
		GameObject wind = Obj("Wind", go);
		wind.AddComponent<SpriteRenderer>();
		wind.AddComponent<WindScroll>();
		WaypointFollow wind_follow = wind.AddComponent<WaypointFollow>();
		// The wind crosses at z 4, one unit nearer the camera than the clouds at z 5.
		wind_follow.Waypoints = new List<Vector3> { new Vector3(-6f, 0f, 4f), new Vector3(6f, 0f, 4f) };
		wind_follow.ResetXPos = -6f;
		wind_follow.Speed = 1f;
		weather.Wind = new List<GameObject> { wind };
	}

	// ------------------------------------------------------------------ prefabs

	static Rigidbody2D KinematicBody(GameObject p_object)
	{
		Rigidbody2D body = p_object.AddComponent<Rigidbody2D>();
		// Kinematic with no gravity, so these bodies move only when their scripts move them.
		body.isKinematic = true;
		body.gravityScale = 0f;
		return body;
	}

	static CircleCollider2D Trigger(GameObject p_object, float p_radius)
	{
		CircleCollider2D collider = p_object.AddComponent<CircleCollider2D>();
		collider.isTrigger = true;
		collider.radius = p_radius;
		return collider;
	}

	static GameObject BuildBall()
	{
		GameObject go = Obj("Ball");
		// The ball prefab is tagged "SplineElement".
		go.tag = "SplineElement";
		go.layer = LayerBall;
		SpriteChild("Ball", go, "spr_ball");
		SpriteRenderer eyes = SpriteChild("Eyes", go, "spr_eyes_open");
		KinematicBody(go);
		Trigger(go, 0.3f);
		SplineElement element = go.AddComponent<SplineElement>();
		element.base_speed_meters_per_second = 0.5f;
		// Scale falls linearly from 1 to 0 over the curve's 0–1 range.
		element.death_scaling = AnimationCurve.Linear(0f, 1f, 1f, 0f);
		element.unstable_system = Particles("Unstable", go, true);
		element.target_system = Particles("Target", go);
		EyeBlink blink = go.AddComponent<EyeBlink>();
		// The eyes child is the sprite EyeBlink swaps.
		blink.eyes = new List<GameObject> { eyes.gameObject };
		return go;
	}

	static GameObject BuildBullet()
	{
		GameObject go = Obj("Bullet");
		go.layer = LayerBullet;
		KinematicBody(go);
		Trigger(go, 0.3f);
		Bullet bullet = go.AddComponent<Bullet>();
		bullet.renderer_gameobject = SpriteChild("Renderer", go, "spr_ball").gameObject;
		bullet.rotating_renderer_gameobject = SpriteChild("Eyes", go, "spr_eyes_open").gameObject;
		bullet.missile_renderer_gameobject = SpriteChild("Missile", go, "spr_missile").gameObject;
		// The colour overlay is a child of the missile renderer, so it shows and hides with it.
		bullet.missile_color_renderer = SpriteChild("MissileColor", bullet.missile_renderer_gameobject, "spr_missile_color");
		return go;
	}

	static GameObject BuildFixedBall()
	{
		GameObject go = Obj("FixedBall");
		// Fixed balls get a trigger but no Rigidbody2D.
		go.tag = "FixedBall";
		go.layer = LayerFixedBall;
		SpriteChild("Ball", go, "spr_fixed_ball");
		Trigger(go, 0.3f);
		FixedElement element = go.AddComponent<FixedElement>();
		element.score_value = 100;
		element.target_system = Particles("Target", go);
		return go;
	}

	static GameObject BuildBonusPickup()
	{
		GameObject go = Obj("BonusPickup");
		go.layer = LayerBonus;
		go.AddComponent<SpriteRenderer>().sprite = Blank("spr_pickup");
		KinematicBody(go);
		// A 0.4 radius, a little larger than the 0.3 of balls and bullets.
		Trigger(go, 0.4f);
		go.AddComponent<BonusPickup>().fall_speed = 2.5f;
		Blink blink = go.AddComponent<Blink>();
		blink.blink_duration = 0.4f;
		blink.color_from = Color.white;
		// Over 0.4 s, the pickup blinks between opaque and 60% alpha and between 0.9 and 1.1
		// scale.
		blink.color_to = new Color(1f, 1f, 1f, 0.6f);
		blink.scale_from = 0.9f;
		blink.scale_to = 1.1f;
		return go;
	}

	static GameObject BuildHeatseek()
	{
		GameObject go = Obj("Heatseek");
		go.AddComponent<SpriteRenderer>().sprite = Blank("spr_missile_glow");
		SpriteChild("Sprite", go, "spr_missile");
		Particles("Trail", go, true);
		go.AddComponent<Heatseek>().speed = 12f;
		ColorBlink glow = go.AddComponent<ColorBlink>();
		// The curve rises from 0 to 1 at 0.15 s and falls back to 0 at 0.3 s, matching
		// total_duration.
		glow.blink_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.15f, 1f), new Keyframe(0.3f, 0f));
		glow.total_duration = 0.3f;
		glow.color_from = new Color(1f, 1f, 1f, 0.25f);
		glow.color_to = Color.white;
		glow.scale_from = 1f;
		glow.scale_to = 1f;
		return go;
	}

	static GameObject BuildScorePopup()
	{
		GameObject go = Obj("ScorePopup");
		TextMesh text = go.AddComponent<TextMesh>();
		text.anchor = TextAnchor.MiddleCenter;
		text.characterSize = 0.1f;
		go.AddComponent<MeshRenderer>();
		// Sorting order 20 draws score popups over the sign's lives text at 10.
		go.AddComponent<RendererSortingOrder>().sorting_order = 20;
		go.AddComponent<PoolGameObject>();
		return go;
	}

	static GameObject BuildEffect(string p_name)
	{
		GameObject go = Obj(p_name);
		ParticleSystem particles = go.AddComponent<ParticleSystem>();
		// A one-shot burst of 0.5 s whose particles live 0.5 s.
		particles.loop = false;
		particles.duration = 0.5f;
		particles.startLifetime = 0.5f;
		go.AddComponent<PoolGameObject>();
		return go;
	}

	static GameObject BuildTestPlay()
	{
		GameObject go = Obj("TestPlay");
		go.AddComponent<TestPlay>().play_editor_test_level_file = "";
		return go;
	}
}
