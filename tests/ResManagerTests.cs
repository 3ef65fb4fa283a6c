using System;
using System.Collections.Generic;
using System.IO;
using Framework;
using UnityEngine;
using Xunit;

// ResManager: loads by url (WWW) and by asset path (bundles with dependencies), its loader policy and cache.
public class ResManagerTests : IDisposable
{
	private readonly TestEnv _env = new TestEnv();
	private readonly Dictionary<string, int> _doneAt = new Dictionary<string, int>();

	public ResManagerTests()
	{
		for (int i = 0; i < 20; i++)
		{
			_env.Write("app/t" + i + ".txt", "text" + i);
		}
		_env.Write("app/Res/assetPathData.txt", "{\"Assets/T/A.prefab\": \"view/a.ab\"}");
		_env.Write("app/Res/dependenciesData.txt", "{\"view/a.ab\": [\"common/b.ab\"], \"common/b.ab\": [\"common/c.ab\"]}");
		_env.Write("app/Res/addonPackageData.txt", "{\"story1\": \"1.0.0\"}");
		_env.Write("app/Res/view/a.ab", "# a comment line, as in the app's own bundles\nasset Assets/T/A.prefab prefab\n  Dialog/Text Text\n");
		_env.Write("app/Res/common/b.ab", "asset Assets/T/B.txt text\n  b\n");
		_env.Write("app/Res/common/c.ab", "asset Assets/T/C.txt text\n  app c\n");

		new GameObject("Scheduler").AddComponent<ScheduleManager>();
	}

	public void Dispose()
	{
		_env.Dispose();
	}

	private static string Url(string name)
	{
		return FileUtil.GetFileUrl(name);
	}

	/// <summary>Loads and runs frames until the callback ran.</summary>
	private static YResource LoadNow(string url, ResLoadType type)
	{
		YResource loaded = null;
		ResManager.instance.Load(url, type, r => loaded = r);
		for (int i = 0; i < 10 && loaded == null; i++)
		{
			EngineHost.Frame();
		}
		Assert.NotNull(loaded);
		return loaded;
	}

	/// <summary>Reads the three settings files through ResManager, as InitResManagerCommand does.</summary>
	private static void InitSettings()
	{
		var assetPath = new ResAssetPathData();
		assetPath.Decode(LoadNow(Url("Res/assetPathData.txt"), ResLoadType.WWW).GetText());
		var dependencies = new ResDependenciesData();
		dependencies.Decode(LoadNow(Url("Res/dependenciesData.txt"), ResLoadType.WWW).GetText());
		var addons = new AddonPackagesData();
		addons.Decode(LoadNow(Url("Res/addonPackageData.txt"), ResLoadType.WWW).GetText());
		ResManager.instance.ResetAssetBundleSetting(dependencies, assetPath, addons);
	}

	/// <summary>A callback recording the frame the load completed in.</summary>
	private Action<YResource> Record(string name)
	{
		return r => _doneAt[name] = Time.frameCount;
	}

	private void LoadText(string name, ResLoadPriority priority)
	{
		ResManager.instance.Load(Url(name + ".txt"), ResLoadType.WWW, Record(name), priority);
	}

	private static void Progress(string url, out int current, out int total)
	{
		ResManager.instance.GetResLoaderProgress(url).GetProgress(out current, out total);
	}

	[Fact]
	public void LoadsATextFileABundleAndAnAssetWithDependencies()
	{
		_env.Write("local/Res/common/c.ab", "asset Assets/T/C.txt text\n  local c\n");
		InitSettings();

		Assert.Equal("text3", LoadNow(Url("t3.txt"), ResLoadType.WWW).GetText());
		AssetBundle bundle = LoadNow(Url("Res/common/b.ab"), ResLoadType.WWW).GetAsset<AssetBundle>();
		Assert.Equal("b", ((TextAsset)bundle.LoadAsset("Assets/T/B.txt")).text);

		YResource asset = LoadNow("Assets/T/A.prefab", ResLoadType.AssetBudnle);
		Assert.Null(asset.error);
		GameObject prefab = asset.GetAsset<GameObject>();
		Assert.Equal("A", prefab.name);
		Assert.NotNull(prefab.transform.Find("Dialog/Text"));

		// Its dependencies are cached: the local copy of c.ab, already loaded, answers at once.
		YResource c = null;
		Assert.Null(ResManager.instance.Load(Url("Res/common/c.ab"), ResLoadType.WWW, r => c = r));
		Assert.Contains("local", Url("Res/common/c.ab"));
		Assert.Equal("local c", c.GetAsset<AssetBundle>().LoadAsset<TextAsset>("C.txt").text);
	}

	[Fact]
	public void FullLoadersServeHigherPrioritiesFirstPreemptLowerOnesAndMakeTheRestWait()
	{
		for (int i = 1; i <= 5; i++)
		{
			LoadText("t" + i, ResLoadPriority.Medium);
		}
		for (int i = 11; i <= 15; i++)
		{
			LoadText("t" + i, ResLoadPriority.Low);
		}
		for (int i = 6; i <= 10; i++)
		{
			LoadText("t" + i, ResLoadPriority.Medium);
		}
		// High takes the loader of the latest Medium (t5), which goes back to wait behind t6..t10.
		LoadText("t16", ResLoadPriority.High);

		int current;
		int total;
		Progress(Url("t16.txt"), out current, out total);
		Assert.Equal(100, total);
		Progress(Url("t11.txt"), out current, out total);
		Assert.Equal(0, current);
		Assert.Equal(1, total);

		EngineHost.Frames(5);
		var waves = new List<string>();
		for (int frame = 0; frame < 4; frame++)
		{
			var names = new List<int>();
			foreach (var kv in _doneAt)
			{
				if (kv.Value == frame)
				{
					names.Add(int.Parse(kv.Key.Substring(1)));
				}
			}
			names.Sort();
			waves.Add(string.Join(",", names));
		}
		Assert.Equal(new[] { "1,2,3,4,16", "6,7,8,9,10", "5,11,12,13,14", "15" }, waves);
		Assert.Equal(16, _doneAt.Count);
	}

	[Fact]
	public void CancelStopsOnlyWhenNoListenerIsLeftAndACancelledOrFailedUrlLoadsAgain()
	{
		var called = new List<string>();
		Action<YResource> onT1 = r => called.Add("t1");
		Action<YResource> onT7 = r => called.Add("t7");
		Action<YResource> onT2a = r => called.Add("t2a");
		ResManager.instance.Load(Url("t1.txt"), ResLoadType.WWW, onT1);
		ResManager.instance.Load(Url("t2.txt"), ResLoadType.WWW, onT2a);
		ResManager.instance.Load(Url("t2.txt"), ResLoadType.WWW, r => called.Add("t2b"));
		for (int i = 3; i <= 6; i++)
		{
			LoadText("t" + i, ResLoadPriority.Medium);
		}
		ResManager.instance.Load(Url("t7.txt"), ResLoadType.WWW, onT7);

		// t2 keeps loading for its other listener; cancelling the running t1 hands its loader to t6 at once.
		ResManager.instance.Cancel(Url("t2.txt"), onT2a);
		ResManager.instance.Cancel(Url("t1.txt"), onT1);
		ResManager.instance.Cancel(Url("t7.txt"), onT7);
		EngineHost.Frames(3);
		Assert.Equal(new[] { "t2b" }, called);
		Assert.Equal(0, _doneAt["t6"]);
		Assert.False(_doneAt.ContainsKey("t7"));

		Assert.Equal("text1", LoadNow(Url("t1.txt"), ResLoadType.WWW).GetText());
		Assert.Equal("text7", LoadNow(Url("t7.txt"), ResLoadType.WWW).GetText());

		// An error is reported, and the same url loads again once the file is there; an earlier caller hears once.
		ResManager.instance.Load(Url("late.txt"), ResLoadType.WWW, r => called.Add("late"));
		Assert.NotNull(LoadNow(Url("late.txt"), ResLoadType.WWW).error);
		_env.Write("app/late.txt", "now here");
		YResource late = LoadNow(Url("late.txt"), ResLoadType.WWW);
		Assert.Null(late.error);
		Assert.Equal("now here", late.GetText());
		Assert.Equal(new[] { "t2b", "late" }, called);
	}

	[Fact]
	public void AssetLoadsWithAddedSettingsNeverStarveTheirBundlesAndCanBeCancelled()
	{
		InitSettings();
		var assetPath = new ResAssetPathData();
		var dependencies = new ResDependenciesData();
		for (int i = 0; i < 8; i++)
		{
			_env.Write("app/Res/x" + i + ".ab", "asset Assets/X/X" + i + ".prefab prefab\n");
			assetPath.Decode("{\"Assets/X/X" + i + ".prefab\": \"x" + i + ".ab\"}");
			dependencies.AddDependency("x" + i + ".ab", "common/c.ab");
		}
		ResManager.instance.AddAssetBundleSetting(dependencies, assetPath);

		// More asset loads than loaders, at the top priority: each still gets its bundles.
		for (int i = 0; i < 8; i++)
		{
			ResManager.instance.Load("Assets/X/X" + i + ".prefab", ResLoadType.AssetBudnle, Record("x" + i), ResLoadPriority.Highest);
		}
		Action<YResource> onA = r => _doneAt["a"] = -1;
		IResLoaderProgress progress = ResManager.instance.Load("Assets/T/A.prefab", ResLoadType.AssetBudnle, onA);
		int current;
		int total;
		progress.GetProgress(out current, out total);
		Assert.Equal(300, total);
		ResManager.instance.Cancel("Assets/T/A.prefab", onA);

		EngineHost.Frames(6);
		Assert.Equal(8, _doneAt.Count);
		Assert.Equal("A", LoadNow("Assets/T/A.prefab", ResLoadType.AssetBudnle).GetAsset<GameObject>().name);

		// An unknown path or a missing bundle ends in an error.
		Assert.NotNull(LoadNow("Assets/T/None.prefab", ResLoadType.AssetBudnle).error);
		_env.Write("app/Res/assetPathData.txt", "{\"Assets/T/Lost.prefab\": \"lost.ab\"}");
		var lost = new ResAssetPathData();
		lost.Decode(File.ReadAllText(_env.root + "/app/Res/assetPathData.txt"));
		ResManager.instance.AddAssetBundleSetting(new ResDependenciesData(), lost);
		Assert.NotNull(LoadNow("Assets/T/Lost.prefab", ResLoadType.AssetBudnle).error);
		// So does data that is not a bundle.
		_env.Write("app/Res/bad.ab", "asset Assets/T/Bad.prefab sprite\n");
		Assert.StartsWith("Not an asset bundle", LoadNow(Url("Res/bad.ab"), ResLoadType.WWW).error);
	}

	[Fact]
	public void GCDisposesWhatNoOneHoldsWithTheBundlesOnlyItHeld()
	{
		InitSettings();
		YResource asset = LoadNow("Assets/T/A.prefab", ResLoadType.AssetBudnle);
		YResource bundleC = LoadNow(Url("Res/common/c.ab"), ResLoadType.WWW);
		AssetBundle c = bundleC.GetAsset<AssetBundle>();

		asset.Retain();
		ResManager.instance.GC();
		Assert.Null(ResManager.instance.Load(Url("Res/common/c.ab"), ResLoadType.WWW, r => { }));
		Assert.Single(c.LoadAllAssets());

		asset.Release();
		ResManager.instance.GC();
		Assert.Null(asset.GetAsset());
		Assert.Empty(c.LoadAllAssets());
		Assert.NotSame(bundleC, LoadNow(Url("Res/common/c.ab"), ResLoadType.WWW));
	}

	[Fact]
	public void AddonPackagesAreFoundByKeyAndAtLeastTheirVersion()
	{
		InitSettings();
		Assert.True(ResManager.instance.IsAddonPackageExist("story1", "1.0.0"));
		Assert.True(ResManager.instance.IsAddonPackageExist("story1", "0.9"));
		Assert.False(ResManager.instance.IsAddonPackageExist("story1", "1.1.0"));
		Assert.False(ResManager.instance.IsAddonPackageExist("story2", "1.0.0"));

		ResManager.instance.AddAddonPackage("story2", "2.0.1");
		Assert.True(ResManager.instance.IsAddonPackageExist("story2", "2.0.1"));
	}
}
