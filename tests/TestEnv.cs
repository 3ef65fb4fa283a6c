using System;
using System.IO;
using Framework;
using UnityEngine;

/// <summary>
/// A fresh engine stand-in with its own app data and local folders, as the player sets them up.
/// </summary>
public sealed class TestEnv : IDisposable
{
	public readonly string root;
	/// <summary>What the program printed (the log and Lua's print).</summary>
	public readonly StringWriter output = new StringWriter();
	private readonly TextWriter _oldOut = Console.Out;

	public TestEnv()
	{
		Console.SetOut(output);
		EngineHost.Reset();
		root = Path.Combine(Path.GetTempPath(), "gc-tests-" + Guid.NewGuid().ToString("N"));
		Application.streamingAssetsPath = root + "/app";
		Application.persistentDataPath = root + "/local";
		Directory.CreateDirectory(Application.streamingAssetsPath);
		Directory.CreateDirectory(Application.persistentDataPath);
		ResManager.instance.Dispose();
	}

	/// <summary>Writes a file under the root, e.g. "app/config.txt" or "local/Res/a.ab".</summary>
	public string Write(string name, string text)
	{
		string path = root + "/" + name;
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, text);
		return path;
	}

	public void Dispose()
	{
		Console.SetOut(_oldOut);
		EngineHost.Reset();
		ResManager.instance.Dispose();
		try { Directory.Delete(root, true); } catch (IOException) { }
	}
}
