/*
 * Boots the start scene's Starter object, whose Awake adds the managers, then drives them frame by
 * frame through EngineHost. Results are checked through their side effects: the _calls log,
 * AudioSource and VideoPlayer components, UI layer children, ScreenUtil.Height and files. The
 * constructor writes a config, a channel file, a resource bundle listing sounds with their
 * lengths, a Lua main script and video assets under the test root, and Dispose restores the paths
 * and values it changed. Lua callbacks come from a small LuaState whose Hook functions hand
 * function and table handles back to C# and note each call in the static _calls list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Core;
using Framework;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

// The managers Starter adds (ScheduleManager, AudioManager, VideoManager, ErrorHandler), AppEventDispatcher,
// GCManager and FileMgr.Copy, run the way the start, the Lua layer and the scenes run them.
public class ManagerTests : IDisposable
{
	private const string StartSound = "Assets/GalmeVia/Res/Audio/Common/MS001.mp3";
	private const string Short = "Assets/A/Short.mp3"; // 0.5 s: 15 frames
	private const string Loop = "Assets/A/Loop.mp3";
	private const string Video = "Video/Intro"; // 0.5 s, 64 x 32

	/// <summary>
	/// The list is static because Note is a static Lua callback with no instance to reach; the
	/// constructor clears it for each test.
	/// </summary>
	private static readonly List<string> _calls = new List<string>();
	/// <summary>
	/// Take sets these and LuaCallback returns them; each call overwrites both.
	/// </summary>
	private static LuaFunction _fn;
	private static LuaTable _table;
	private readonly TestEnv _env = new TestEnv();
	/// <summary>
	/// dataPath and Height are saved before the constructor changes them, so that Dispose can put
	/// them back.
	/// </summary>
	private readonly string _dataPath = Application.dataPath;
	private readonly float _height = ScreenUtil.Height;
	/// <summary>
	/// This is made only on the first LuaCallback, so tests without Lua callbacks have none, which
	/// is why Dispose checks for null.
	/// </summary>
	private LuaState _lua;
	private Starter _starter;

	public ManagerTests()
	{
		_calls.Clear();
		AppEventDispatcher.instance.Clear();
		// Reads through Application.dataPath, such as Resources, now come from the test root's
		// data folder.
		Application.dataPath = _env.root + "/data";
		string[] urls = { "server", "version", "loginUid", "loginPhone", "loginPhoneVerify", "loginPassword",
			"modifyPassword", "loginWechat", "loginWechatByQRCode", "bindPhone", "bindWechat", "unbindWechat",
			"userInfo", "userHeadIcon", "getNameMp3", "havePassword" };
		// Every url key is present with an empty value, so the config parses with no server.
		_env.Write("app/config.txt", "{\"urls\":{" + string.Join(",", urls.Select(k => "\"" + k + "\":\"\"")) + "}}");
		_env.Write("app/channel.txt", "{\"channelId\":\"t\",\"appUrl\":\"\",\"wechat\":{\"appId\":\"\"},\"baidu\":{\"appKey\":\"\"}}");
		var sounds = new List<string> { StartSound, Short, Loop };
		sounds.AddRange(Enumerable.Range(0, 10).Select(i => "Assets/A/S" + i + ".mp3"));
		// Every listed sound maps to the one bundle audio/a.ab.
		_env.Write("app/Res/assetPathData.txt", "{" + string.Join(",", sounds.Select(s => "\"" + s + "\":\"audio/a.ab\"")) + "}");
		_env.Write("app/Res/dependenciesData.txt", "{}");
		_env.Write("app/Res/addonPackageData.txt", "{}");
		// Each bundle line names an asset, its kind and its length in seconds: Short lasts 0.5 and
		// the others 1.
		_env.Write("app/Res/audio/a.ab", string.Concat(sounds.Select(s => "asset " + s + " audio " + (s == Short ? "0.5" : "1") + "\n")));
		// The Lua main script leaves garbage whose finaliser marks ScreenUtil.Height (only a full collection runs it).
		_env.Write("app/Lua/main.lua", "function Main(splash)\n  collectgarbage('stop')\n"
			+ "  setmetatable({}, {__gc = function() Framework.ScreenUtil.Height = -1 end})\nend\n");
		// The same clip under two Resources names lets two file videos play at once; the app
		// folder copy is the one the url tests read.
		_env.Write("data/Resources/" + Video + ".asset", "asset Video/Intro.mp4 video 0.5 64 32\n");
		_env.Write("data/Resources/" + Video + "2.asset", "asset Video/Intro2.mp4 video 0.5 64 32\n");
		_env.Write("app/Video/Intro.asset", "asset Video/Intro.mp4 video 0.5 64 32\n");
	}

	public void Dispose()
	{
		// Boot(true) turns dev mode on, and it must not carry over into the next test.
		Config.IsDevMode = false;
		AppEventDispatcher.instance.Clear();
		_env.Dispose();
		_lua?.Dispose();
		Application.dataPath = _dataPath;
		ScreenUtil.Height = _height;
	}

	/// <summary>The host's start scene: the main camera and the object holding Starter, whose Awake adds the
	/// managers. run: Starter also starts (dev mode: no version check), else it stays disabled.</summary>
	private void Boot(bool run)
	{
		// The camera is tagged MainCamera so that Camera.main finds it, which full-screen video
		// relies on.
		var camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		_starter = new GameObject("Starter").AddComponent<Starter>();
		// With Starter disabled, its Awake still adds the managers but its Start and Update do not
		// run, so there is no start chain and no key polling.
		_starter.enabled = run;
		Config.IsDevMode = run;
		// The splash is taken from a bundle written on the fly, whose prefab holds the progress
		// image, the texts and the animation child.
		_starter.splash = AssetBundle.LoadFromMemory(Encoding.UTF8.GetBytes("asset Assets/Splash.prefab prefab\n"
			+ "  Img_Progress Image\n  Txt_Progress Text\n  Txt_Version Text\n  startdh_1 UnityArmatureComponent\n"))
			.LoadAsset<GameObject>("Splash");
	}

	/// <summary>Reads the Res settings as the start does, with InitResManagerCommand.</summary>
	private static void Settings()
	{
		bool done = false;
		var command = new ResUpdate.InitResManagerCommand();
		command.completedEvent += c => done = true;
		// The command completes later; up to ten frames are run, stopping when completedEvent
		// fires.
		command.Start(null);
		for (int i = 0; i < 10 && !done; i++)
		{
			EngineHost.Frame();
		}
		Assert.True(done);
	}

	/// <summary>A Lua table <paramref name="name"/> with a method cb noting its name, then running body; the
	/// handles C# receives when Lua passes (t.cb, t) to a bound function, as the generated wraps do.</summary>
	private (LuaFunction, LuaTable) LuaCallback(string name, string body = "")
	{
		if (_lua == null)
		{
			_lua = new LuaState();
			_lua.BeginModule(null);
			_lua.BeginClass(typeof(ManagerTests), typeof(object), "Hook");
			_lua.RegFunction("Take", Take);
			_lua.RegFunction("Note", Note);
			_lua.RegFunction("Off", Off);
			_lua.EndClass();
			_lua.EndModule();
			// Pass hands t.cb and t to Hook.Take as two arguments, the same way a generated wrap
			// receives them.
			_lua.DoString("function Pass(t) Hook.Take(t.cb, t) end");
		}
		// The table and method are made only the first time a name is used, so a later call with
		// that name yields new handles to the same function and table, which is how removal by
		// handle is tested. body runs after the name is noted.
		_lua.DoString("if not " + name + " then " + name + " = {name = '" + name + "'} function " + name
			+ ":cb() Hook.Note(self.name) " + body + " end end Pass(" + name + ")");
		return (_fn, _table);
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Take(IntPtr L)
	{
		// Arguments 1 and 2 are the function and table that Pass sent; returning 0 gives Lua no
		// results.
		_fn = ToLua.CheckObject<LuaFunction>(L, 1);
		_table = ToLua.CheckObject<LuaTable>(L, 2);
		return 0;
	}

	/// <summary>Lua's AppEventDispatcher.instance:RemoveListener(AppEvent.Escape, fn, table).</summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Off(IntPtr L)
	{
		// The handles are new ones built from Lua's self.cb and self, so removal must match
		// listeners by the Lua values, which the closer listener relies on.
		AppEventDispatcher.instance.RemoveListener(AppEvent.Escape, ToLua.CheckObject<LuaFunction>(L, 1), ToLua.CheckObject<LuaTable>(L, 2));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Note(IntPtr L)
	{
		// Each Lua cb notes its table's name here, so _calls records call order across C# and Lua
		// together.
		_calls.Add(ToLua.CheckString(L, 1));
		return 0;
	}

	private AudioSource[] Sources()
	{
		return _starter.GetComponents<AudioSource>();
	}

	// ---- ScheduleManager ----

	[Fact]
	public void Schedule_CountsFramesInUpdateAndLateUpdate_AndPassesTheTimeBetweenCalls()
	{
		Boot(false);
		var log = new List<string>();
		// Interval 3 with a limit of 2 calls; dt is formatted to three decimals.
		ScheduleManager.instance.AddFrameListener(3, dt => log.Add("u" + Time.frameCount + ":" + dt.ToString("0.000")), 2);
		ScheduleManager.instance.AddLateFrameListener(2, dt => log.Add("l" + Time.frameCount));
		// At 30 frames a second, with the adding frame counted as the first, Update fires at frame
		// 2 with dt 2/30 ≈ 0.067 and at frame 5 with 3/30 = 0.100, then stops after two calls; the
		// late listener fires at frames 1, 3, 5 and 7.
		EngineHost.Frames(9);

		// Every 3rd Update twice, every 2nd LateUpdate for ever; Update before LateUpdate in a frame.
		Assert.Equal(new[] { "l1", "u2:0.067", "l3", "u5:0.100", "l5", "l7" }, log);
	}

	[Fact]
	public void Schedule_ChangesMadeByAListener_ApplyAfterTheLoopInOrder_AndReAddingRestartsTheCount()
	{
		Boot(false);
		var s = ScheduleManager.instance;
		var log = new List<string>();
		Action<float> x = dt => log.Add("x");
		Action<float> y = dt => log.Add("y" + Time.frameCount);
		Action<float> first = dt => log.Add("first");
		Action<float> second = null;
		// second removes first and itself, adds x and removes it at once, then adds y to run every
		// frame, twice.
		second = dt =>
		{
			log.Add("second");
			s.RemoveFrameListener(first);
			s.RemoveFrameListener(second);
			s.AddFrameListener(1, x);
			// An add followed by a remove in the same pass cancels out, so x never runs.
			s.RemoveFrameListener(x);
			// Removing y before it was ever added does nothing.
			s.RemoveFrameListener(y);
			s.AddFrameListener(1, y, 2);
		};
		Action<float> lateFirst = dt => log.Add("lateFirst");
		Action<float> lateSecond = null;
		lateSecond = dt =>
		{
			log.Add("lateSecond");
			s.RemoveLateFrameListener(lateFirst);
			s.RemoveLateFrameListener(lateSecond);
		};
		s.AddFrameListener(1, first);
		s.AddFrameListener(1, second);
		s.AddLateFrameListener(1, lateFirst);
		s.AddLateFrameListener(1, lateSecond);
		EngineHost.Frames(4);
		// The newest listener runs first; what it removes still runs this frame, what it adds from the next.
		Assert.Equal(new[] { "second", "first", "lateSecond", "lateFirst", "y1", "y2" }, log);

		log.Clear();
		Action<float> z = dt => log.Add("z" + Time.frameCount);
		s.AddFrameListener(2, z);
		EngineHost.Frame();
		// Counted from frame 4, z would fire at frame 5; adding it again there restarts its count
		// so it fires at frame 6 instead, and only once, so re-adding does not make a second
		// entry.
		s.AddFrameListener(2, z);
		EngineHost.Frames(2);
		Assert.Equal(new[] { "z6" }, log);
	}

	// ---- AppEventDispatcher ----

	[Fact]
	public void Escape_FromStarterUpdate_CallsCsThenLuaListeners_OncePerPress()
	{
		// Boot(true) lets Starter's Update poll the Escape key.
		Boot(true);
		var (fn, table) = LuaCallback("view");
		Action cs = () => _calls.Add("cs");
		AppEventDispatcher.instance.AddListener(AppEvent.Escape, fn, table);
		AppEventDispatcher.instance.AddListener(AppEvent.Escape, cs);
		EngineHost.Frame();
		EngineHost.SetKey(KeyCode.Escape, true);
		// The key stays held across both frames, yet each listener runs once.
		EngineHost.Frames(2);
		// The C# listener runs before the Lua one even though the Lua one was added first.
		Assert.Equal(new[] { "cs", "view" }, _calls);

		// The same name gives new handles to the same function and table, and these still remove
		// the Lua listener.
		var (fn2, table2) = LuaCallback("view");
		AppEventDispatcher.instance.RemoveListener(AppEvent.Escape, fn2, table2);
		EngineHost.SetKey(KeyCode.Escape, false);
		// Releasing and pressing again counts as a new press, and only cs is left to run.
		EngineHost.SetKey(KeyCode.Escape, true);
		EngineHost.Frame();
		Assert.Equal(new[] { "cs", "view", "cs" }, _calls);
	}

	[Fact]
	public void Dispatch_ListenerRemovingItselfOrAddingAnother_DuringDispatch()
	{
		var d = AppEventDispatcher.instance;
		Action a = () => _calls.Add("a");
		Action b = () => _calls.Add("b");
		Action self = null;
		self = () =>
		{
			_calls.Add("self");
			d.RemoveListener(AppEvent.Escape, self);
		};
		Action adder = () =>
		{
			_calls.Add("adder");
			d.AddListener(AppEvent.Escape, b);
		};
		d.AddListener(AppEvent.Escape, self);
		d.AddListener(AppEvent.Escape, adder);
		d.AddListener(AppEvent.Escape, a);
		// a is added twice and removed once, yet it still runs once per dispatch, so each add is
		// kept as its own entry.
		d.AddListener(AppEvent.Escape, a);
		d.RemoveListener(AppEvent.Escape, a);
		// closer's cb removes itself through Hook.Off, passing its own function and table.
		var (closer, closerTable) = LuaCallback("closer", "Hook.Off(self.cb, self)");
		d.AddListener(AppEvent.Escape, closer, closerTable);
		var (fn, table) = LuaCallback("lua");
		d.AddListener(AppEvent.Escape, fn, table);
		d.AddListener(AppEvent.Escape, fn, table);
		// The Lua listener is likewise added twice and removed once, so it runs once.
		d.RemoveListener(AppEvent.Escape, fn, table);

		// In the first dispatch self removes itself after running and b, added by adder, does not
		// run yet. In the second, b runs after a and before the Lua listeners, and self and closer
		// are gone.
		d.Dispatch(AppEvent.Escape);
		d.Dispatch(AppEvent.Escape);

		Assert.Equal(new[] { "self", "adder", "a", "closer", "lua", "adder", "a", "b", "lua" }, _calls);
	}

	// ---- AudioManager ----

	[Fact]
	public void Audio_PlaysLoopingBgmAndPooledSounds_AndCallsCsAndLuaBackWhenASoundEnds()
	{
		Boot(false);
		Settings();
		// The BGM loops on its own source, while each sound plays from a pooled source.
		AudioManager.instance.PlayBGM(Loop);
		AudioManager.instance.PlaySound(Short, () => _calls.Add("cs"));
		var (fn, table) = LuaCallback("lua");
		// The same path is played again while it plays; the expected sources show one Short
		// source, so both callbacks wait on it.
		AudioManager.instance.PlaySound(Short, fn, table);
		EngineHost.Frames(5);
		Assert.Empty(_calls);
		// After 5 of Short's 15 frames both sources are playing and nothing has been called.
		Assert.Equal(new[] { "Loop", "Short" }, Sources().Select(a => a.isPlaying ? a.clip.name : null));

		// By frame 25 Short has ended: both callbacks ran in the order they were added, its source
		// is gone and only the looping BGM remains.
		EngineHost.Frames(20);
		Assert.Equal(new[] { "cs", "lua" }, _calls);
		AudioSource bgm = Assert.Single(Sources());
		Assert.True(bgm.isPlaying);
		Assert.True(bgm.loop);
	}

	[Fact]
	public void Audio_VolumeMuteEnableAndPause_ReachBgmPlayingAndLaterSounds()
	{
		Boot(false);
		Settings();
		var audio = AudioManager.instance;
		audio.PlayBGM(Loop);
		audio.PlaySound(Loop, true);
		EngineHost.Frames(3);
		audio.SetBGMVolume(0.2f);
		audio.SetSoundVolume(0.3f);
		audio.SetMute(true);
		// Short starts after the volume and mute changes and still gets volume 0.3 and mute.
		audio.PlaySound(Short);
		EngineHost.Frames(3);
		AudioSource[] s = Sources();
		// The order is the BGM source, the looping sound, then Short.
		Assert.Equal(new[] { 0.2f, 0.3f, 0.3f }, s.Select(a => a.volume));
		Assert.All(s, a => Assert.True(a.mute && a.isPlaying));

		audio.SetBGMEnalbe(false);
		audio.SetSoundEnable(false);
		Assert.All(s, a => Assert.False(a.isPlaying));
		audio.SetBGMEnalbe(true);
		// Disabling stopped every source, and re-enabling BGM restarts only the BGM source.
		Assert.True(s[0].isPlaying);
		// Paused, a sound keeps its place and ends only once the game goes on.
		EngineHost.Frames(1);
		audio.PlaySound(Short, () => _calls.Add("short"));
		EngineHost.Frames(5);
		audio.SetIsPause(true);
		// Short had played 5 of its 15 frames; 30 paused frames do not end it, and the remaining
		// 10 pass within the 15 frames after resuming.
		EngineHost.Frames(30);
		Assert.Empty(_calls);
		audio.SetIsPause(false);
		EngineHost.Frames(15);
		Assert.Equal(new[] { "short" }, _calls);
	}

	[Fact]
	public void Audio_StopsAndFailures_CallBackOnlyWhenTheyShould()
	{
		Boot(false);
		Settings();
		var audio = AudioManager.instance;
		// Removing the last listener stops a looped sound; nobody is called.
		Action loopDone = () => _calls.Add("loop");
		audio.PlaySound(Loop, loopDone, true);
		EngineHost.Frames(3);
		// The looped sound loses its only listener, so it stops and its source goes, without
		// calling loopDone.
		audio.StopSound(Loop, loopDone);
		EngineHost.Frames(2);
		Assert.Single(Sources());

		// StopBGM stops only the current BGM, and asking again once it stopped is harmless.
		audio.PlayBGM(Loop);
		EngineHost.Frames(3);
		// Short is not the current BGM, so nothing stops.
		audio.StopBGM(Short);
		Assert.True(Sources()[0].isPlaying);
		audio.StopBGM(Loop);
		// The second stop comes after the BGM has already stopped and changes nothing.
		audio.StopBGM(Loop);
		Assert.False(Sources()[0].isPlaying);

		// A sound that cannot load still ends; a callback replaying its path waits for the next end.
		audio.PlaySound("Assets/A/Missing.mp3", () => _calls.Add("missing"));
		audio.PlaySound(Short, () =>
		{
			_calls.Add("first");
			// The replay from inside the callback starts a new play, and its callback waits for
			// that play's own end rather than firing with the first.
			audio.PlaySound(Short, () => _calls.Add("second"));
		});
		EngineHost.Frames(25);
		// After 25 frames the missing sound and Short's first play have ended, while the replay
		// has not.
		Assert.Equal(new[] { "missing", "first" }, _calls);
		// Twenty more frames take the replay past its 15 frames.
		EngineHost.Frames(20);
		Assert.Equal(new[] { "missing", "first", "second" }, _calls);

		// With ten sounds playing the pool is full: the eleventh is called back at once.
		for (int i = 0; i < 10; i++)
		{
			audio.PlaySound("Assets/A/S" + i + ".mp3");
		}
		audio.PlaySound(Short, () => _calls.Add("full"));
		Assert.Equal("full", _calls.Last());
	}

	// ---- VideoManager ----

	[Fact]
	public void Video_FullScreenFile_PlaysOnTheMainCamera_AndCallsBackAtItsEnd()
	{
		Boot(false);
		// The clip lasts 0.5 s, 15 frames, so after 5 frames it is playing on the main camera's
		// near plane with no callback yet.
		VideoManager.instance.PlayFullScreenVideoFile(Video, () => _calls.Add("end"));
		EngineHost.Frames(5);
		VideoPlayer player = _starter.GetComponent<VideoPlayer>();
		Assert.True(player.isPlaying);
		Assert.Same(Camera.main, player.targetCamera);
		Assert.Equal(VideoRenderMode.CameraNearPlane, player.renderMode);
		Assert.Empty(_calls);

		EngineHost.Frames(20);
		// Once the clip ends, the callback runs once and the VideoPlayer component is removed from
		// Starter.
		Assert.Equal(new[] { "end" }, _calls);
		Assert.Null(_starter.GetComponent<VideoPlayer>());
	}

	[Fact]
	public void Video_SceneTextureAndMaterialModes_FromFilesAndUrls()
	{
		Boot(false);
		var video = VideoManager.instance;
		// GetAppFileUrl turns the app folder's copy of the clip into a url.
		string url = FileUtil.GetAppFileUrl("Video/Intro.asset");
		var texture = new RenderTexture(64, 32, 0);
		// The material's own RenderTexture becomes the target for its video.
		var material = new Material(Shader.Find("UI/Default")) { mainTexture = new RenderTexture(8, 8, 0) };
		var (fn, table) = LuaCallback("lua");
		video.PlaySceneVideoFile(Video, () => _calls.Add("scene"));
		video.PlayTextureVideoUrl(url, texture, () => _calls.Add("texture"));
		video.PlayMaterialVideoFile(Video + "2", material, fn, table);
		// A url has no clip: the scene quad shows a texture of the screen's size.
		video.PlaySceneVideoUrl("file://" + _env.root + "/data/Resources/" + Video + "2.asset", () => _calls.Add("scene url"));
		// The material is fully transparent before its video plays and turns white once it does.
		Assert.Equal(new Color(0, 0, 0, 0), material.color);
		EngineHost.Frames(5);

		GameObject quad = EngineHost.FindActive("SceneMovie");
		Assert.Same(UILayerManager.instance.GetLayer((int)UILayer.Type.Scene).transform, quad.transform.parent);
		Texture shown = quad.GetComponent<RawImage>().texture;
		// The file's clip supplies its own size, 64 x 32.
		Assert.Equal((64, 32), (shown.width, shown.height));
		shown = quad.transform.parent.GetChild(1).GetComponent<RawImage>().texture;
		Assert.Equal((Screen.width, Screen.height), (shown.width, shown.height));
		VideoPlayer[] players = _starter.GetComponents<VideoPlayer>();
		// players[1] and players[2] are the texture and material plays, in the order they were
		// started.
		Assert.Same(texture, players[1].targetTexture);
		Assert.Same(material.mainTexture, players[2].targetTexture);
		Assert.Equal(Color.white, material.color);
		// Files and urls alike play their sound through their AudioSource, which the manager's volume and mute reach.
		video.SetVolume(0.5f);
		video.SetMute(true);
		// A player without a target audio source gets 1 and false here, which fails the check.
		Assert.All(players, p => Assert.Equal((VideoAudioOutputMode.AudioSource, 0.5f, true),
			(p.audioOutputMode, p.GetTargetAudioSource(0)?.volume ?? 1f, p.GetTargetAudioSource(0)?.mute ?? false)));

		EngineHost.Frames(20);
		// After 25 frames all four plays have ended; the calls are sorted, so only the set of four
		// is checked.
		Assert.Equal(new[] { "lua", "scene", "scene url", "texture" }, _calls.OrderBy(c => c));
		Assert.Null(EngineHost.FindActive("SceneMovie"));
		Assert.Null(players[1].targetTexture);
		// The scene quads are gone, the texture target is cleared and no VideoPlayer is left on
		// Starter.
		Assert.Empty(_starter.GetComponents<VideoPlayer>());
	}

	[Fact]
	public void Video_StoppingTheLastListener_StopsWithoutCallback_AndAFullPoolCallsBackAtOnce()
	{
		Boot(false);
		var video = VideoManager.instance;
		string url = FileUtil.GetAppFileUrl("Video/Intro.asset");
		Action cs = () => _calls.Add("cs");
		var (fn, table) = LuaCallback("lua");
		video.PlayFullScreenVideoUrl(url, cs);
		video.PlaySceneVideoFile(Video, fn, table);
		EngineHost.Frames(3);
		VideoPlayer[] players = _starter.GetComponents<VideoPlayer>();
		// Removing each play's only listener stops it with no callback; the Lua listener is
		// removed with fresh handles of the same values.
		video.StopVideo(url, cs);
		var (fn2, table2) = LuaCallback("lua");
		video.StopVideo(Video, fn2, table2);
		Assert.All(players, p => Assert.False(p.isPlaying));
		EngineHost.Frames(25);
		Assert.Empty(_calls);
		Assert.Empty(_starter.GetComponents<VideoPlayer>());

		// StopVideo(path) drops the path's listeners: a later play of that path calls nobody.
		video.PlayFullScreenVideoFile(Video, cs);
		// StopVideo with only a path also forgets cs, so the next play of Video, which has no
		// callback, calls nobody.
		video.StopVideo(Video);
		video.PlayFullScreenVideoFile(Video);
		EngineHost.Frames(25);
		Assert.Empty(_calls);

		// Ten scene plays fill the pool, so the next play is refused and calls its callback at
		// once.
		for (int i = 0; i < 10; i++)
		{
			video.PlaySceneVideoFile(Video);
		}
		video.PlayFullScreenVideoFile("Video/Other", cs);
		Assert.Equal(new[] { "cs" }, _calls);
	}

	[Fact]
	public void Video_APlayerDisabledAndEnabled_StopsAndRestartsItsPlayAndScene()
	{
		Boot(false);
		var holder = new GameObject("Video");
		var player = new YVideoPlayer();
		// Retain attaches the player to holder, which is where its VideoPlayer component ends up.
		player.Retain(holder);
		player.SetEnable(false);
		player.SetEnable(true); // nothing played yet: nothing to start
		player.SetRenderMode(YVideoRenderMode.SceneMovie);

		// Disabled while preparing: it neither plays nor shows until enabled again.
		player.Play(Video);
		// The player is disabled before the clip has been prepared.
		player.SetEnable(false);
		EngineHost.Frames(3);
		VideoPlayer videoPlayer = holder.GetComponent<VideoPlayer>();
		Assert.False(videoPlayer.isPlaying);
		Assert.Null(EngineHost.FindActive("SceneMovie"));
		player.SetEnable(true);
		EngineHost.Frames(3);
		Assert.True(videoPlayer.isPlaying);
		Assert.NotNull(EngineHost.FindActive("SceneMovie"));

		// Disabled while playing, then stopped: its scene texture goes back to the pool once, so the
		// next two scene videos each get their own.
		player.SetEnable(false);
		VideoManager.instance.PlaySceneVideoFile(Video);
		player.Stop();
		VideoManager.instance.PlaySceneVideoFile(Video + "2");
		player.SetEnable(true); // stopped: nothing to start
		EngineHost.Frames(3);
		Transform layer = UILayerManager.instance.GetLayer((int)UILayer.Type.Scene).transform;
		// Two quads sit under the Scene layer, one per VideoManager play, so the stopped player's
		// own quad is gone.
		Assert.Equal(2, layer.childCount);
		Assert.NotSame(layer.GetChild(0).GetComponent<RawImage>().texture, layer.GetChild(1).GetComponent<RawImage>().texture);
	}

	// ---- GCManager ----

	[Fact]
	public void GC_Every9000Frames_CollectsUnusedResourcesLuaGarbageAndManagedMemory()
	{
		Boot(false);
		string url = FileUtil.GetFileUrl("config.txt");
		YResource loaded = null;
		// A WWW load caches the YResource, and loading the same url again returns the cached
		// object while it is kept.
		ResManager.instance.Load(url, ResLoadType.WWW, r => loaded = r);
		EngineHost.Frames(3);
		Assert.NotNull(loaded);
		// The start chain's InitManagerCommand, then Starter.StartMain.
		new ResUpdate.InitManagerCommand().Start(null);
		LuaManager.instance.StartMain(null);
		// Counting full .NET collections now shows later whether GCManager forced one.
		int collections = System.GC.CollectionCount(2);

		// 8999 frames is one short of the 9000-frame period: the resource is still cached and the
		// Lua finaliser has not run.
		EngineHost.Frames(8999);
		YResource again = null;
		ResManager.instance.Load(url, ResLoadType.WWW, r => again = r);
		Assert.Same(loaded, again);
		Assert.NotEqual(-1f, ScreenUtil.Height);

		// On the 9000th frame after InitManagerCommand the collection runs: the Lua finaliser sets
		// Height to -1, a generation-2 collection happens and the unused resource is dropped.
		EngineHost.Frame();
		Assert.Equal(-1f, ScreenUtil.Height);
		Assert.True(System.GC.CollectionCount(2) > collections);
		again = null;
		// The cache was emptied, so this load yields a new object.
		ResManager.instance.Load(url, ResLoadType.WWW, r => again = r);
		EngineHost.Frames(3);
		Assert.NotSame(loaded, again);
	}

	// ---- ErrorHandler, FileMgr ----

	[Fact]
	public void ErrorHandler_AppendsErrorsAndExceptions_ToLogUnderLocalPath()
	{
		Boot(false);
		EngineHost.Frame();
		Debug.LogError("first error");
		Debug.LogWarning("a warning");
		Debug.Log("a message");
		Debug.LogException(new InvalidOperationException("second failure"));

		// The file is read with no frame in between, so each entry is written as it is logged.
		string log = File.ReadAllText(FileConfig.LocalPath + "/log/log.txt");
		// The file starts with the first error and later holds the exception's message, while
		// warnings and plain messages are left out.
		Assert.Matches("(?s)^first error\n.*second failure", log);
		Assert.DoesNotContain("a warning", log);
		Assert.DoesNotContain("a message", log);
	}

	[Fact]
	public void FileMgr_Copy_ReplacesAnExistingTarget()
	{
		new GameObject("FileMgr").AddComponent<FileMgr>();
		EngineHost.Frame();
		string from = _env.Write("local/a.txt", "new");
		string to = _env.Write("local/b.txt", "old");
		// The target already exists with other content, so Copy must overwrite it.
		FileMgr.Instance.Copy(from, to);
		Assert.Equal("new", File.ReadAllText(to));
	}
}
