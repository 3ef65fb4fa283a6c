using System;
using System.IO;
using System.Text;
using System.Threading;
using DragonBones;
using Framework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The start chain through Starter, as the player runs it, up to the Lua main script, and its update dialogs.
public class StartTests : IDisposable
{
	private readonly TestEnv _env = new TestEnv();

	public StartTests()
	{
		// The app data, in its plainest form; the latest version.txt is read from srv/ when the network is reachable.
		var urls = new StringBuilder();
		foreach (string key in new[] { "server", "version", "loginUid", "loginPhone", "loginPhoneVerify", "loginPassword", "modifyPassword",
			"loginWechat", "loginWechatByQRCode", "bindPhone", "bindWechat", "unbindWechat", "userInfo", "userHeadIcon", "getNameMp3", "havePassword" })
		{
			string url = key == "version" ? "file://" + _env.root + "/srv/version.txt" : "http://127.0.0.1:9/" + key;
			urls.Append(urls.Length > 0 ? "," : "").Append("\"" + key + "\":\"" + url + "\"");
		}
		_env.Write("app/config.txt", "{\"urls\":{" + urls + "}}");
		_env.Write("app/channel.txt", "{\"channelId\":\"test\",\"appUrl\":\"http://127.0.0.1:9/app\",\"wechat\":{\"appId\":\"\"},\"baidu\":{\"appKey\":\"\"}}");
		_env.Write("app/version.txt", VersionText("2.3.4", ""));
		_env.Write("app/Res/assetPathData.txt", "{\"Assets/GalmeVia/Res/Audio/Common/MS001.mp3\":\"audio/common.ab\","
			+ "\"Assets/GalmeVia/Res/View/System/ConfirmView.prefab\":\"view/system.ab\",\"Assets/GalmeVia/Res/View/System/SelectView.prefab\":\"view/system.ab\"}");
		_env.Write("app/Res/dependenciesData.txt", "{}");
		_env.Write("app/Res/addonPackageData.txt", "{}");
		_env.Write("app/Res/audio/common.ab", "asset Assets/GalmeVia/Res/Audio/Common/MS001.mp3 audio 60");
		_env.Write("app/Res/view/system.ab", "asset Assets/GalmeVia/Res/View/System/ConfirmView.prefab prefab\n  Dialog/Txt_Title Text\n  Dialog/Text Text\n"
			+ "  Dialog/Button/Text Text\nasset Assets/GalmeVia/Res/View/System/SelectView.prefab prefab\n  Dialog/Txt_Title Text\n  Dialog/Text Text\n"
			+ "  Dialog/Btn_Confirm/Text Text\n  Dialog/Btn_Cancel/Text Text\n");
		_env.Write("app/Lua/main.lua", "function Main(splash) print('Main ' .. tostring(splash)) end");
	}

	public void Dispose()
	{
		_env.Dispose();
	}

	// A version.txt; resUrl is the srv/ folder.
	private string VersionText(string version, string fields, string resVersions = "")
	{
		return "{\"version\":\"" + version + "\",\"resUrl\":\"file://" + _env.root + "/srv\"," + fields + "\"resVersions\":[" + resVersions + "]}";
	}

	// What the player does: the main camera, then Starter with its splash prefab.
	private static void StartPlayer()
	{
		var camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographic = true;
		GameObject splash = AssetBundle.LoadFromMemory(Encoding.UTF8.GetBytes(
			"asset Splash.prefab prefab\n  Img_Progress Image\n  Txt_Progress Text\n  Txt_Version Text\n  startdh_1 UnityArmatureComponent\n"))
			.LoadAsset<GameObject>("Splash.prefab");
		new GameObject("Starter").AddComponent<Starter>().splash = splash;
	}

	// Frames until the condition holds (at most 600); 1 ms each, so background unpacking can finish.
	private static bool Run(Func<bool> until)
	{
		for (int i = 0; i < 600 && !until(); i++)
		{
			EngineHost.Frame();
			Thread.Sleep(1);
		}
		return until();
	}

	private bool MainRan()
	{
		return _env.output.ToString().Contains("Main ");
	}

	private static void Tap(string name)
	{
		Assert.True(EngineHost.Tap(EngineHost.FindActive(name)), name);
	}

	[Fact]
	public void StarterRunsTheChainToLuaMain()
	{
		// no network, so the version check goes on with the app's version
		Application.internetReachability = NetworkReachability.NotReachable;
		StartPlayer();
		EngineHost.Frame();
		int loopFrame = -1;
		EngineHost.FindActive("startdh_1").GetComponent<UnityArmatureComponent>().AddEventListener("loopComplete", (t, e) => loopFrame = Time.frameCount);

		Assert.True(Run(MainRan));
		Assert.Contains("Main Splash(Clone) (GameObject)", _env.output.ToString());
		Assert.Equal("test", Core.Config.ChannelId);
		Assert.Equal("2.3.4", Core.Config.Version);
		Assert.Equal("v 2.3.4", EngineHost.FindActive("Txt_Version").GetComponent<Text>().text);
		// the start ends with the bar at 2 of 3, and in the frame of a loop end of the splash animation
		Assert.Equal("66%", EngineHost.FindActive("Txt_Progress").GetComponent<Text>().text);
		Assert.Equal(Time.frameCount - 1, loopFrame);
		// the start sound, loaded through ResManager, still plays through AudioManager
		Assert.Contains(AudioManager.instance.GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip != null);
	}

	[Fact]
	public void ForcedNewAppVersionOpensTheDownloadPage()
	{
		_env.Write("srv/version.txt", VersionText("2.4.0", "\"forceUpdate\":true,\"appUrl\":\"http://127.0.0.1:9/app2\","));
		StartPlayer();

		Assert.True(Run(() => EngineHost.FindActive("ConfirmView(Clone)") != null));
		Tap("Button");
		Run(() => false);

		Assert.Equal(new[] { "http://127.0.0.1:9/app2" }, Application.openedUrls);
		Assert.False(MainRan());
	}

	[Fact]
	public void OptionalNewAppVersionGoesOnWithTheAppsVersionAndClearsAnOtherVersionsCache()
	{
		_env.Write("srv/version.txt", VersionText("2.4.0", ""));
		_env.Write("local/version.txt", VersionText("1.0.0", ""));
		_env.Write("local/Lua/main.lua", "function Main(splash) print('Main of the old cache') end");
		_env.Write("local/Res/base/a.ab", "");
		StartPlayer();

		Assert.True(Run(() => EngineHost.FindActive("SelectView(Clone)") != null));
		Tap("Btn_Cancel");

		Assert.True(Run(MainRan));
		Assert.Contains("Main Splash(Clone)", _env.output.ToString());
		Assert.False(Directory.Exists(_env.root + "/local/Res/base"));
		Assert.False(File.Exists(_env.root + "/local/version.txt"));
		Assert.Equal("2.3.4", Core.Config.Version);
		Assert.Equal("v 2.3.4", EngineHost.FindActive("Txt_Version").GetComponent<Text>().text);
	}

	private void ServePackage(string url, bool withFile)
	{
		_env.Write("srv/version.txt", VersionText("2.3.4", "", "{\"version\":\"1\",\"url\":\"" + url + "\",\"md5\":\"\",\"size\":2048,\"forceUpdate\":true}"));
		if (withFile)
		{
			_env.Write("pkg/Lua/main.lua", "function Main(splash) print('Main updated ' .. tostring(splash)) end");
			new DirectoryZipper(_env.root + "/pkg/", _env.root + "/srv/" + url).Start();
		}
		StartPlayer();
		Assert.True(Run(() => EngineHost.FindActive("ConfirmView(Clone)") != null));
		Tap("Button");
	}

	[Fact]
	public void ForcedResourceUpdateUnpacksThePackageAndRunsItsMain()
	{
		ServePackage("r1.bytes", true);

		Assert.True(Run(MainRan));
		Assert.Contains("Main updated Splash(Clone)", _env.output.ToString());
		var saved = new Framework.Version();
		saved.Decode(File.ReadAllText(_env.root + "/local/version.txt"));
		Assert.Equal("r1.bytes", saved.GetResVersion(0).url);
	}

	[Fact]
	public void FailedResourceDownloadOffersToQuit()
	{
		ServePackage("missing.bytes", false);

		Assert.True(Run(() => EngineHost.FindActive("SelectView(Clone)") != null));
		Tap("Btn_Cancel");

		Assert.True(Application.quitRequested);
		Assert.False(MainRan());
	}

	[Fact]
	public void UpdateDialogShowsItsTextsOnceLoadedAndATapCallsBackOnceAndClosesIt()
	{
		Application.internetReachability = NetworkReachability.NotReachable;
		StartPlayer();
		Assert.True(Run(MainRan));
		var early = new ResUpdate.ResUpdateConfirmView();
		early.Show("t", "closed before its prefab loaded", "ok", () => { });
		early.Close();
		int confirms = 0, cancels = 0;
		new ResUpdate.ResUpdateSelectView().Show("标题", "内容", "确认", "取消", () => confirms++, () => cancels++);
		Assert.Null(EngineHost.FindActive("SelectView(Clone)"));

		Assert.True(Run(() => EngineHost.FindActive("SelectView(Clone)") != null));
		Transform dialog = EngineHost.FindActive("SelectView(Clone)").transform;
		Func<string, string> text = path => dialog.Find("Dialog/" + path).GetComponent<Text>().text;
		Assert.Equal(new[] { "标题", "内容", "确认", "取消" }, new[] { text("Txt_Title"), text("Text"), text("Btn_Confirm/Text"), text("Btn_Cancel/Text") });
		Tap("Btn_Confirm");
		EngineHost.Frame();

		Assert.Equal((1, 0), (confirms, cancels));
		Assert.Null(EngineHost.FindActive("SelectView(Clone)"));
		Assert.Null(EngineHost.FindActive("ConfirmView(Clone)"));
	}
}
