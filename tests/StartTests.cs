using System;
using System.IO;
using System.Text;
using Framework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 1-8: the start chain through Starter, as the player runs it, up to the Lua main script.
public class StartTests : IDisposable
{
	private readonly TestEnv _env = new TestEnv();
	private readonly StringWriter _out = new StringWriter();
	private readonly TextWriter _oldOut = Console.Out;

	public StartTests()
	{
		Console.SetOut(_out);
	}

	public void Dispose()
	{
		Console.SetOut(_oldOut);
		_env.Dispose();
	}

	[Fact]
	public void StarterRunsTheChainToLuaMain()
	{
		// The app data, in its plainest form; no network, so the version check goes on with the app's version.
		var urls = new StringBuilder();
		foreach (string key in new[] { "server", "version", "loginUid", "loginPhone", "loginPhoneVerify", "loginPassword", "modifyPassword",
			"loginWechat", "loginWechatByQRCode", "bindPhone", "bindWechat", "unbindWechat", "userInfo", "userHeadIcon", "getNameMp3", "havePassword" })
		{
			urls.Append(urls.Length > 0 ? "," : "").Append("\"" + key + "\":\"http://127.0.0.1:9/" + key + "\"");
		}
		_env.Write("app/config.txt", "{\"urls\":{" + urls + "}}");
		_env.Write("app/channel.txt", "{\"channelId\":\"test\",\"appUrl\":\"http://127.0.0.1:9/app\",\"wechat\":{\"appId\":\"\"},\"baidu\":{\"appKey\":\"\"}}");
		_env.Write("app/version.txt", "{\"version\":\"2.3.4\",\"resUrl\":\"http://127.0.0.1:9/res\",\"resVersions\":[]}");
		_env.Write("app/Res/assetPathData.txt", "{\"Assets/GalmeVia/Res/Audio/Common/MS001.mp3\":\"audio/common.ab\"}");
		_env.Write("app/Res/dependenciesData.txt", "{}");
		_env.Write("app/Res/addonPackageData.txt", "{}");
		_env.Write("app/Res/audio/common.ab", "asset Assets/GalmeVia/Res/Audio/Common/MS001.mp3 audio 1");
		_env.Write("app/Lua/main.lua", "function Main(splash) print('Main ' .. tostring(splash)) end");
		Application.internetReachability = NetworkReachability.NotReachable;

		// What the player does: the main camera, then Starter with its splash prefab, then frames.
		var camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographic = true;
		GameObject splash = AssetBundle.LoadFromMemory(Encoding.UTF8.GetBytes(
			"asset Splash.prefab prefab\n  Img_Progress Image\n  Txt_Progress Text\n  Txt_Version Text\n  startdh_1 UnityArmatureComponent\n"))
			.LoadAsset<GameObject>("Splash.prefab");
		new GameObject("Starter").AddComponent<Starter>().splash = splash;

		for (int i = 0; i < 600 && !_out.ToString().Contains("Main Splash"); i++)
		{
			EngineHost.Frame();
		}

		Assert.Contains("Main Splash(Clone) (GameObject)", _out.ToString());
		Assert.Equal("test", Core.Config.ChannelId);
		Assert.Equal("2.3.4", Core.Config.Version);
		Assert.Equal("v 2.3.4", EngineHost.FindActive("Txt_Version").GetComponent<Text>().text);
		// the start ends with the bar at 2 of 3; the Lua layer takes the splash from there
		Assert.Equal("66%", EngineHost.FindActive("Txt_Progress").GetComponent<Text>().text);
	}
}
