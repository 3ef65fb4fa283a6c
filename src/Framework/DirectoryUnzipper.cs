/*
 * Unpacks an archive held in a byte array into files under an output path, on a background thread.
 * Start launches Unzip on a new thread and returns at once, so callers poll isDone and progress.
 * Unzip reads a file count, then a name and a byte block for each entry. It writes an entry only
 * when the resolved path stays under the output root, and it reports progress after each entry.
 */
using System;
using System.IO;
using System.Threading;

namespace Framework
{
	/// <summary>
	/// 文件解压类
	/// </summary>
	public class DirectoryUnzipper
	{
		private byte[] _buffer;
		private string _outputPath;

		public DirectoryUnzipper(byte[] buffer, string outputPath)
		{
			isDone = false;
			_buffer = buffer;
			_outputPath = outputPath;
			progress = new DirectoryZipProgress();
		}

		public bool isDone { get; private set; }

		public DirectoryZipProgress progress { get; private set; }

		public void Start()
		{
			var thread = new Thread(Unzip);
			thread.Start();
		}

		private void Unzip()
		{
			var byteBuffer = new ByteBuffer(_buffer);
			var total = byteBuffer.ReadInt();
			if (progress != null)
			{
				progress.SetProgress(0, total);
			}

			for (var i = 0; i < total; i++)
			{
				var fileName = byteBuffer.ReadString();
				// The name is joined by plain concatenation, with no separator added between the
				// output path and the name.
				var path = _outputPath + fileName;
				// The bytes are read even for a skipped entry, so the buffer stays positioned at
				// the next entry.
				var bytes = byteBuffer.ReadBytes();
				if (IsUnderOutputPath(path))
				{
					var dir = FileUtil.GetFileDirectory(path);
					if (!Directory.Exists(dir))
					{
						Directory.CreateDirectory(dir);
					}

					File.WriteAllBytes(path, bytes);
				}

				if (progress != null)
				{
					// Reports the files done so far. With 4 files the last report is 4 of 4, giving
					// 1.
					progress.SetProgress(i + 1, total);
				}
			}

			byteBuffer.Close();
			isDone = true;
		}

		private bool IsUnderOutputPath(string path)
		{
			// Appending "_" and taking the directory name gives the output folder both for
			// "C:/out/", which resolves to "C:\out", and for "C:/out/pre", which also gives
			// "C:\out".
			var root = Path.GetDirectoryName(Path.GetFullPath(_outputPath + "_"));
			// The trailing separator stops a sibling such as "C:\outer" from matching the root
			// "C:\out\".
			root = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
		}
	}
}
