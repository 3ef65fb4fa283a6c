// Stand-in of the update server: a static file server on 127.0.0.1 serving the latest version.txt and the resource packages.
// Usage: UpdateServer [folder] [port]; by default it serves the app's own data (src/StreamingAssets) on port 8765.
using System;
using System.IO;
using System.Net;

public static class Program
{
    public static void Main(string[] args)
    {
        string folder = args.Length > 0 ? args[0] : FindAppData();
        string port = args.Length > 1 ? args[1] : "8765";
        folder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);

        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("Update server: serving " + folder + " at http://127.0.0.1:" + port + "/");

        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string name = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
            string path = Path.GetFullPath(Path.Combine(folder, name));
            bool found = path.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.Ordinal) && File.Exists(path);
            Console.WriteLine("Update server: GET /" + name + (found ? "" : " (404)"));
            try
            {
                if (found)
                {
                    byte[] bytes = File.ReadAllBytes(path);
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
            catch (HttpListenerException)
            {
                // the client went away
            }
        }
    }

    // src/StreamingAssets, looked for upwards from the program's folder.
    private static string FindAppData()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string path = Path.Combine(dir.FullName, "src", "StreamingAssets");
            if (Directory.Exists(path))
            {
                return path;
            }
        }
        throw new DirectoryNotFoundException("src/StreamingAssets not found; give the folder as the first argument");
    }
}
