/*
 * Drives the game's C# layer through its Lua bindings and through plain C# calls, then checks what
 * comes back as printed lines or stored values. Each test starts with a fresh AppEventDispatcher
 * and a TestEnv whose output buffer collects what Lua prints. RunMain writes a main script and
 * starts it, and Printed splits the buffer into lines. The later tests use no Lua: they pack and
 * unpack resource folders, decode and re-encode version and dependency data, build multipart
 * bodies and hash strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Core;
using Framework;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Lua bindings and callbacks, NativeManager, resource packages, version data, form posts, MD5.
public class LuaAndDataTests : IDisposable
{
	private readonly TestEnv _env = new TestEnv();

	public LuaAndDataTests()
	{
		// Disposing the shared singleton makes AppEventDispatcher.instance hand out a new one, so
		// listeners left by an earlier test cannot fire here; the bound-classes test checks that
		// same replacement from Lua.
		AppEventDispatcher.instance.Dispose();
	}

	public void Dispose()
	{
		_env.Dispose();
	}

	/// <summary>Writes app/Lua/main.lua and runs it as the start does: LuaManager.Init, StartMain(splash).</summary>
	private LuaState RunMain(string script)
	{
		_env.Write("app/Lua/main.lua", script);
		// Init must come before StartMain, which calls the script's Main with the splash object,
		// so every script here defines Main even when it ignores the argument.
		var lua = new GameObject("Lua").AddComponent<LuaManager>();
		lua.Init();
		lua.StartMain(new GameObject("Splash"));
		return lua.luaState;
	}

	private string[] Printed()
	{
		// Carriage returns are dropped and trailing newlines trimmed before splitting on LF, so
		// output that ends in a newline yields no empty last element; empty output still gives one
		// empty string.
		return _env.output.ToString().Replace("\r", "").TrimEnd('\n').Split('\n');
	}

	// ---- 14: Lua bindings ----

	[Fact]
	public void MainScriptUsesTheBoundClassesAndSingletons()
	{
		AppEventDispatcher before = AppEventDispatcher.instance;
		// The script decodes a version with one resource entry and adds a second of size 9, prints
		// values joined by tabs, sets ScreenUtil fields, prints the type names of six bound
		// singletons and finally disposes the dispatcher from Lua.
		LuaState L = RunMain(@"
function Main(splash)
	local v = Framework.Version.New()
	v:Decode('{""version"":""1.2.0"",""resUrl"":""http://r/"",""resVersions"":[{""version"":""1.2.1"",""url"":""资源/p.bytes"",""md5"":""m"",""size"":7}]}')
	local r = v:GetResVersion(0)
	local extra = Framework.ResVersion.New()
	extra.version = '1.2.2'
	extra.size = 9
	v:AddResVersion(extra)
	print(v.version, r.url, r.size, v:GetResVersion(1).size, v.resVersionCount, Framework.Version.CompareVersion(r.version, v.version), tostring(splash))
	Framework.ScreenUtil.Width = 1280
	Framework.ScreenUtil.Height = Framework.ScreenUtil.Width / 2
	print(tostring(Singleton_Framework_ResManager.instance), tostring(Singleton_Framework_LuaResManager.instance),
		tostring(Singleton_Framework_HttpManager.instance), tostring(Singleton_Framework_AppEventDispatcher.instance),
		tostring(Singleton_Core_GCManager.instance), tostring(Singleton_Core_StatManager.instance))
	print(Singleton_Framework_ResManager.instance == Singleton_Framework_ResManager.instance)
	Singleton_Framework_AppEventDispatcher.instance:Dispose()
end
function Place(t)
	Framework.TransformUtil.SetPositioin(t, 1, 2, 3)
	Framework.TransformUtil.SetPositionXY(t, 5, 6)
	Framework.TransformUtil.SetLocalPositionZ(t, 8)
end");
		string[] lines = Printed();
		// Traced: version 1.2.0, the entry's url with its non-ASCII folder intact, size 7, the
		// added entry's size 9, a count of 2, CompareVersion("1.2.1", "1.2.0") true, and the
		// splash GameObject's tostring.
		Assert.Equal("1.2.0\t资源/p.bytes\t7\t9\t2\ttrue\tSplash (GameObject)", lines[0]);
		// Height was set from Width in Lua: 1280 / 2 = 640, read back on the C# side as a float.
		Assert.Equal(640f, ScreenUtil.Height);
		Assert.Equal("Framework.ResManager\tFramework.LuaResManager\tFramework.HttpManager\tFramework.AppEventDispatcher\tCore.GCManager\tCore.StatManager", lines[1]);
		Assert.Equal("true", lines[2]);
		// The Lua Dispose reached the very object C# read before, so the next read of instance
		// yields a different one.
		Assert.NotSame(before, AppEventDispatcher.instance);

		var go = new GameObject("Node");
		using (LuaFunction place = L.GetFunction("Place"))
		{
			// Place runs after Main, on the LuaState that RunMain returned, with the transform
			// passed in as userdata.
			place.Call(go.transform);
		}
		// SetPositioin sets (1, 2, 3), SetPositionXY replaces x and y, and SetLocalPositionZ sets
		// z to 8; with no parent, local and world z agree, so the result is (5, 6, 8).
		Assert.Equal(new Vector3(5, 6, 8), go.transform.position);
	}

	[Fact]
	public void CSharpErrorsBecomeLuaErrorsThatPcallCatches()
	{
		RunMain(@"
local function try(f, ...)
	local ok, e = pcall(f, ...)
	print(ok, e)
end
function Main(splash)
	local v = Framework.Version.New()
	try(function() local r = v:GetResVersion(3) end)
	print('after', Framework.Version.CompareVersion('2.0.0', '1.9.9'))
end");
		string[] lines = Printed();
		// v has no resource entries, so index 3 is out of range, and the count of two lines shows
		// nothing else was printed for the error.
		Assert.Equal(2, lines.Length);
		// The project's C# exception reaches the script, pcall catches it and the script goes on.
		Assert.Matches(@"^false\t.*(index|range)", lines[0]);
		// CompareVersion is true when the first version is at least the second: 2.0.0 against
		// 1.9.9.
		Assert.Equal("after\ttrue", lines[1]);
	}

	// ---- 15: Lua callbacks ----

	[Fact]
	public void DispatcherAndTweenCallLuaWithTheirObject()
	{
		LuaState L = RunMain(@"
view = {name = 'view'}
function Main(s) end
function OnEscape(self) print('escape', self.name) end
function OnValue(self, v) print('value', self.name, v) end
function OnBad(self, v) error('bad value') end");
		// view is the self table each Lua handler receives; its name field is what shows up in the
		// printed lines.
		LuaTable view = L.GetTable("view");
		AppEventDispatcher.instance.AddListener(AppEvent.Escape, L.GetFunction("OnEscape"), view);
		AppEventDispatcher.instance.AddListener(AppEvent.Escape, L.GetFunction("OnEscape"), view);
		// Another handle of the same function and table removes one of the two.
		AppEventDispatcher.instance.RemoveListener(AppEvent.Escape, L.GetFunction("OnEscape"), L.GetTable("view"));
		AppEventDispatcher.instance.TriggerEscape();
		// A tween whose Lua callback fails is logged once and dropped; the next one goes on.
		DOTweenUtil.To(0f, 10f, 2f / Application.targetFrameRate, L.GetFunction("OnBad"), view);
		DOTweenUtil.To(0f, 10f, 2f / Application.targetFrameRate, L.GetFunction("OnValue"), view);
		// Three frames are enough for both two-frame tweens to finish.
		EngineHost.Frames(3);
		string[] lines = Printed();
		Assert.Equal("escape\tview", lines[0]);
		// A single LuaException line: the failing tween is not called a second time.
		Assert.Contains("bad value", Assert.Single(lines, l => l.StartsWith("LuaException")));
		// The good tween's two values arrive in order, printed by Lua with one decimal.
		Assert.Equal(new[] { "value\tview\t5.0", "value\tview\t10.0" }, lines.Where(l => l.StartsWith("value")));
	}

	[Fact]
	public void TriggersPassTheirArgumentsToLuaListenersOnce()
	{
		LuaState L = RunMain(@"
function Main(s) end
function On(self, ...) print(self and self.name, ...) end
view = {name = 'view'}");
		LuaFunction on = L.GetFunction("On");
		LuaTable view = L.GetTable("view");
		var button = new GameObject("Button", typeof(RectTransform));
		button.AddComponent<Button>();
		// The first click listener carries the extra arguments "ok" and 3, which reach Lua after
		// self.
		ButtonTrigger.Get(button.transform).AddClickListener(on, view, "ok", 3);
		// These are fresh handles of the same function and table with other arguments; the
		// expected output has no "again", so this adds no second call and the first arguments
		// stay.
		ButtonTrigger.Get(button.transform).AddClickListener(L.GetFunction("On"), L.GetTable("view"), "again");
		ClickTrigger click = ClickTrigger.Get(button.transform);
		// ClickTrigger listeners here get nil as self, so Lua's `self and self.name` prints nil.
		click.AddDownListener(on, null, "down");
		click.AddClickListener(on, null, "click");
		click.AddUpListener(L.GetFunction("On"), null, "up");
		// Removing with fresh handles of the same function drops the up listener, so no "up" line
		// appears.
		click.RemoveUpListener(L.GetFunction("On"), null);
		DragTrigger drag = button.AddComponent<DragTrigger>();
		// The begin listener has no extra arguments, so it prints only self's name and the pointer
		// data.
		drag.AddBeginListener(on, view);
		drag.AddEndListener(on, null, "end");
		EngineHost.Frame();
		// Tap must report success; the ten frames after it give the Button's own listener time to
		// fire after the pointer listeners.
		Assert.True(EngineHost.Tap(button));
		EngineHost.Frames(10);
		string[] lines = Printed();
		// Down, begin drag, end drag, click (the pointer data comes last), then the button's after its animation.
		const string data = "\tUnityEngine.EventSystems.PointerEventData";
		Assert.Equal(new[] { "nil\tdown" + data, "view" + data, "nil\tend" + data, "nil\tclick" + data, "view\tok\t3" }, lines);
	}

	// ---- 16: NativeManager ----

	[Fact]
	public void NativeMessagesReachLuaListeners()
	{
		// Once prints and then calls Native.Off, registered below, so it removes itself from
		// inside the delivery of a message.
		LuaState L = RunMain("function Main(s) end function On(self, ...) print('native', ...) end function Once(self, ...) print('once', ...) Native.Off() end");
		var host = new GameObject("Starter");
		NativeManager native = host.AddComponent<NativeManager>();
		// A listener that removes itself while the message is delivered (Lua's RemoveListener, bound here as Native.Off).
		LuaFunction once = L.GetFunction("Once");
		// These calls build a global Native class table; Off returns 0, so Lua gets no results
		// from it.
		L.BeginModule(null);
		L.BeginClass(typeof(LuaAndDataTests), typeof(object), "Native");
		L.RegFunction("Off", p => { native.RemoveListener(NativeMessageType.SelectPhoto, once, null); return 0; });
		L.EndClass();
		L.EndModule();
		// The same function is added twice, yet the expected output prints code-1 once, so an
		// equal second listener adds nothing.
		native.AddListener(NativeMessageType.WeChatLogin, L.GetFunction("On"), null);
		native.AddListener(NativeMessageType.WeChatLogin, L.GetFunction("On"), null);
		// Once is added before On for SelectPhoto, and it runs first.
		native.AddListener(NativeMessageType.SelectPhoto, once, null);
		native.AddListener(NativeMessageType.SelectPhoto, L.GetFunction("On"), null);
		// Messages have the form type#payload. The expected output shows type 2 reaching the
		// WeChatLogin listeners and type 1 the SelectPhoto ones, with the payload passed as the
		// argument.
		EngineHost.UnitySendMessage("Starter", "NativeSendMessage", "2#code-1");
		EngineHost.UnitySendMessage("Starter", "NativeSendMessage", "1#x");
		// With no payload, On gets no argument and prints "native" alone; Once has already removed
		// itself and is not called.
		EngineHost.UnitySendMessage("Starter", "NativeSendMessage", "1");
		// No listener is registered for type 3, so this prints nothing.
		EngineHost.UnitySendMessage("Starter", "NativeSendMessage", "3#paid");
		// A single removal is enough because the listener was stored once, so code-2 afterwards
		// prints nothing.
		native.RemoveListener(NativeMessageType.WeChatLogin, L.GetFunction("On"), null);
		EngineHost.UnitySendMessage("Starter", "NativeSendMessage", "2#code-2");
		Assert.Equal(new[] { "native\tcode-1", "once\tx", "native\tx", "native" }, Printed());
	}

	// ---- 21: resource packages ----

	private static void Unzip(byte[] bytes, string outputPath)
	{
		// DirectoryUnzipper works in the background; the loop polls isDone every 10 ms for at most
		// 500 rounds, about five seconds, before the assert fails.
		var unzipper = new DirectoryUnzipper(bytes, outputPath);
		unzipper.Start();
		for (int i = 0; i < 500 && !unzipper.isDone; i++)
		{
			Thread.Sleep(10);
		}
		Assert.True(unzipper.isDone);
	}

	[Fact]
	public void PackedFolderUnpacksToTheSameFiles()
	{
		_env.Write("src/Res/view/a.ab", "asset a");
		_env.Write("src/Lua/main.lua.bytes", "function Main() end");
		_env.Write("src/version.txt", "中文");
		// The trailing slash on the source folder leaves entry names relative to it, which is why
		// they unpack as Res/view/a.ab and the like.
		var zipper = new DirectoryZipper(_env.root + "/src/", _env.root + "/pkg.bytes");
		zipper.Start();
		// The zipper has finished when Start returns, since isDone is checked with no wait.
		Assert.True(zipper.isDone);
		Unzip(File.ReadAllBytes(_env.root + "/pkg.bytes"), FileConfig.LocalPath + "/");
		Assert.Equal("asset a", File.ReadAllText(FileConfig.LocalPath + "/Res/view/a.ab"));
		// main.lua.bytes unpacks as main.lua with its .bytes suffix removed; the next checks show
		// the Chinese text came through and no .bytes file was written.
		Assert.Equal("function Main() end", File.ReadAllText(FileConfig.LocalPath + "/Lua/main.lua"));
		Assert.Equal("中文", File.ReadAllText(FileConfig.LocalPath + "/version.txt"));
		Assert.False(File.Exists(FileConfig.LocalPath + "/Lua/main.lua.bytes"));
	}

	[Fact]
	public void EntriesOutsideTheRootAreSkippedAndTheRestStillUnpack()
	{
		// The package is written by hand: an int entry count, then each entry's name string and
		// its bytes. Each file's content is its own name in UTF-8, so reading a file back shows
		// which entry landed there.
		var buffer = new ByteBuffer();
		string[] names = { "../escape.txt", "a/../../escape2.txt", "../local2/x.txt", "a/../in.txt", "b/last.txt" };
		buffer.WriteInt(names.Length);
		foreach (string name in names)
		{
			buffer.WriteString(name);
			buffer.WriteBytes(Encoding.UTF8.GetBytes(name));
		}
		// local2 exists, so the missing file under it shows the entry was skipped rather than
		// failing on an absent folder.
		Directory.CreateDirectory(_env.root + "/local2");
		Unzip(buffer.ToBytes(), FileConfig.LocalPath + "/");
		Assert.False(File.Exists(_env.root + "/escape.txt"));
		Assert.False(File.Exists(_env.root + "/escape2.txt"));
		Assert.False(File.Exists(_env.root + "/local2/x.txt"));
		// a/../in.txt resolves inside the target and is written as in.txt, and the last entry
		// still unpacks after the skipped ones.
		Assert.Equal("a/../in.txt", File.ReadAllText(FileConfig.LocalPath + "/in.txt"));
		Assert.Equal("b/last.txt", File.ReadAllText(FileConfig.LocalPath + "/b/last.txt"));
	}

	// ---- 22: Version, ResVersion, ResDependenciesData ----

	[Fact]
	public void VersionDecodesEncodesAndDecodesBack()
	{
		var v = new Framework.Version();
		// 3000000000 is above int's maximum, so the size must come through as a long; the first
		// entry sets forceUpdate and the second leaves it out.
		v.Decode("{\"version\": \"1.0.0\", \"resUrl\": \"http://h/res/\", \"foreceVersion\": \"0.9.0\", \"forceUpdate\": true,"
			+ " \"appUrl\": \"http://h/app\", \"resVersions\": [{\"version\": \"1.0.1\", \"url\": \"a.bytes\", \"md5\": \"ab\", \"size\": 3000000000, \"forceUpdate\": true},"
			+ " {\"version\": \"1.0.2\", \"url\": \"b.bytes\", \"md5\": \"cd\", \"size\": 3}]}");
		var back = new Framework.Version();
		// Decoding what Encode wrote checks both directions in one pass.
		back.Decode(v.Encode());
		Assert.Equal(new object[] { "1.0.0", "http://h/res/", "0.9.0", true, "http://h/app", 2 },
			new object[] { back.version, back.resUrl, back.foreceVersion, back.forceUpdate, back.appUrl, back.resVersionCount });
		ResVersion r0 = back.GetResVersion(0), r1 = back.GetResVersion(1);
		// The size is compared as a boxed long, so it must be a long, not an int, for Equal to
		// match.
		Assert.Equal(new object[] { "1.0.1", "a.bytes", "ab", 3000000000L, true }, new object[] { r0.version, r0.url, r0.md5, r0.size, r0.forceUpdate });
		// The second entry had no forceUpdate key, so it decodes as false.
		Assert.Equal(new object[] { "1.0.2", "b.bytes", "cd", 3L, false }, new object[] { r1.version, r1.url, r1.md5, r1.size, r1.forceUpdate });

		var bare = new Framework.Version();
		bare.Decode("{\"version\": \"2.0.0\", \"resUrl\": \"u\", \"foreceVersion\": null, \"resVersions\": []}");
		// foreceVersion is null and there is no forceUpdate or appUrl key, which gives false, two
		// empty strings and zero entries.
		Assert.Equal(new object[] { false, "", "", 0 }, new object[] { bare.forceUpdate, bare.foreceVersion, bare.appUrl, bare.resVersionCount });
	}

	[Fact]
	public void CompareVersionIsNumericPartByPart()
	{
		// Parts compare as numbers: 10 beats 9, where text order would say otherwise.
		Assert.True(Framework.Version.CompareVersion("1.2.10", "1.2.9"));
		Assert.True(Framework.Version.CompareVersion("1.10.0", "1.9.9"));
		Assert.False(Framework.Version.CompareVersion("1.9.9", "2.0.0"));
		Assert.True(Framework.Version.CompareVersion("2.0.0", "1.99.99"));
		// Equal versions count as "at least", so the result is true.
		Assert.True(Framework.Version.CompareVersion("1.2.3", "1.2.3"));
		Assert.False(Framework.Version.CompareVersion("1.2.3", "1.2.4"));
		// These two cases behave as if a missing part were 0: 1.2 equals 1.2.0 but is below 1.2.1.
		Assert.True(Framework.Version.CompareVersion("1.2", "1.2.0"));
		Assert.False(Framework.Version.CompareVersion("1.2", "1.2.1"));
		// An absent foreceVersion decodes to "", which forces nothing.
		Assert.False(Framework.Version.CompareVersion("", "1.0.0"));
	}

	[Fact]
	public void DependenciesDecodeMergeDropRedundantAndEncode()
	{
		var app = new ResDependenciesData();
		// Each key maps a bundle to the bundles it needs; here b itself needs c.
		app.Decode("{\"view/a.ab\": [\"common/b.ab\", \"common/c.ab\", \"common/d.ab\"], \"common/b.ab\": [\"common/c.ab\"]}");
		var addon = new ResDependenciesData();
		addon.Decode("{\"view/a.ab\": [\"story/e.ab\"], \"story/e.ab\": [\"common/d.ab\"], \"common/c.ab\": [\"common/f.ab\"]}");
		// Add merges per key: a keeps b, c and d and gains e at the end, while the keys e and c
		// are new to app and taken as they are.
		app.Add(addon);
		Assert.Equal(new[] { "common/b.ab", "common/c.ab", "common/d.ab", "story/e.ab" }, app.GetDependencies("view/a.ab"));
		// b already pulls in c and e pulls in d, so both are dropped from a's direct list: b, c,
		// d, e becomes b, e.
		app.RemoveRedundantDependencies();
		Assert.Equal(new[] { "common/b.ab", "story/e.ab" }, app.GetDependencies("view/a.ab"));
		// A bundle with no entry gives null, not an empty list.
		Assert.Null(app.GetDependencies("common/x.ab"));

		var back = new ResDependenciesData();
		back.Decode(app.Encode());
		// Comparing GetAllDependencies whole shows the encoding keeps every key and its list.
		Assert.Equal(app.GetAllDependencies(), back.GetAllDependencies());
	}

	// ---- 23: form posts, responses, MD5 ----

	[Fact]
	public void FormDataBodyMatchesItsHeaderBoundary()
	{
		var request = new HttpRequest_FormData("http://h/upload");
		request.AddParameter("name", "张三");
		request.AddParameterBytes("raw", new byte[] { 1, 2 });
		request.AddFileObject("photo", "a.png", new byte[] { 137, 80 }, "image/png");
		// The boundary is read back from the header, so the expected body can be built without
		// knowing how the boundary is chosen.
		string contentType = request.GetHeaders()["Content-Type"];
		Assert.StartsWith("multipart/form-data; boundary=", contentType);
		string b = contentType.Substring("multipart/form-data; boundary=".Length);
		var expected = new List<byte>();
		// A text part is the boundary line, Content-Disposition, a blank line, the UTF-8 value and
		// CRLF; a bytes part also gets application/octet-stream.
		expected.AddRange(Encoding.UTF8.GetBytes("--" + b + "\r\nContent-Disposition: form-data; name=\"name\"\r\n\r\n张三\r\n"
			+ "--" + b + "\r\nContent-Disposition: form-data; name=\"raw\"\r\nContent-Type: application/octet-stream\r\n\r\n"));
		expected.AddRange(new byte[] { 1, 2 });
		// Each part after raw bytes starts with the CRLF that ends those bytes; a file part adds a
		// filename and its given content type.
		expected.AddRange(Encoding.UTF8.GetBytes("\r\n--" + b + "\r\nContent-Disposition: form-data; name=\"photo\"; filename=\"a.png\"\r\nContent-Type: image/png\r\n\r\n"));
		expected.AddRange(new byte[] { 137, 80 });
		// The closing boundary has two trailing dashes and a final CRLF.
		expected.AddRange(Encoding.UTF8.GetBytes("\r\n--" + b + "--\r\n"));
		Assert.Equal(expected.ToArray(), request.GetData());
	}

	[Fact]
	public void ResponseKeepsNoErrorForAFetchAndOneMessageForAFailure()
	{
		string path = _env.Write("app/reply.txt", "{}");
		var ok = new HttpResponse(1);
		ok.SetContent(new WWW("file://" + path));
		Assert.Null(ok.error);
		var failed = new HttpResponse(2);
		failed.SetContent(new WWW("file://" + path + ".missing"));
		// For a missing file, error holds exactly this fixed text.
		Assert.Equal("网络异常", failed.error);
	}

	[Fact]
	public void Md5IsLowercaseHexOfTheUtf8Bytes()
	{
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Util.Hash("abc"));
		Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", MD5Util.Hash(""));
		// The one-argument Hash must match the explicit UTF8 overload and differ from UTF-16
		// (Encoding.Unicode) for Chinese text; the first two checks require lowercase hex.
		Assert.Equal(MD5Util.Hash(Encoding.UTF8, "中文"), MD5Util.Hash("中文"));
		Assert.NotEqual(MD5Util.Hash(Encoding.Unicode, "中文"), MD5Util.Hash("中文"));
	}
}
