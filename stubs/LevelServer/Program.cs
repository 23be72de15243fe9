// Stand-in for the web level server that WebLevelsRequest talks to: GET and POST /level/<n> on this machine.
using System;
using System.IO;
using System.Net;
using System.Text;

/// <summary>
/// Usage: LevelServer [prefix] [folder]: prefix default http://localhost:8085/; levels are kept as
/// level&lt;n&gt;.txt in the folder (default "levels" beside the executable).
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var prefix = args.Length > 0 ? args[0] : "http://localhost:8085/";
        var folder = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "levels");
        Directory.CreateDirectory(folder);

        var listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        Console.WriteLine("Level server on " + prefix + " storing in " + folder);

        while (true)
        {
            var context = listener.GetContext();
            var request = context.Request;
            var response = context.Response;
            var parts = request.Url.AbsolutePath.Trim('/').Split('/');
            int level = 0;
            string file = null;
            if (parts.Length == 2 && parts[0] == "level" && int.TryParse(parts[1], out level))
                file = Path.Combine(folder, "level" + level + ".txt");

            byte[] body = new byte[0];
            if (file == null)
                response.StatusCode = 404;
            else if (request.HttpMethod == "POST")
            {
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    File.WriteAllText(file, reader.ReadToEnd());
                Console.WriteLine("Stored level " + level);
            }
            else if (request.HttpMethod == "GET" && File.Exists(file))
                body = Encoding.UTF8.GetBytes(File.ReadAllText(file));
            else
                response.StatusCode = request.HttpMethod == "GET" ? 404 : 405;

            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
