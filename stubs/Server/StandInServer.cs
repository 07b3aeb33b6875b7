// Stand-in for the game's time server (ServerAddressRoot.TimeURL) and file server (ServerAddressRoot.URL),
// which cannot be reached from here: on 127.0.0.1 with a free port, "/get_stamp_time" answers the current
// Unix time in seconds, computed when asked, and any other path answers the file of that name in a folder
// (by default "files" beside this program: the announcement asset and the settings file).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

public static class StandInServer
{
    public static string DefaultFolder
    {
        get { return Path.Combine(AppContext.BaseDirectory, "files"); }
    }

    // Starts serving the folder; returns the server's address, e.g. "http://127.0.0.1:40123"
    public static string Start(string folder)
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        string address = "http://127.0.0.1:" + port;
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(address + "/");
        listener.Start();
        listener.BeginGetContext(OnRequest, new object[] { listener, Path.GetFullPath(folder) });
        return address;
    }

    static void OnRequest(IAsyncResult result)
    {
        object[] state = (object[])result.AsyncState;
        HttpListener listener = (HttpListener)state[0];
        string folder = (string)state[1];
        HttpListenerContext context = listener.EndGetContext(result);
        listener.BeginGetContext(OnRequest, state);

        string name = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
        string path = Path.GetFullPath(Path.Combine(folder, name));
        byte[] body;
        if (name == "get_stamp_time")
        {
            body = Encoding.ASCII.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
        }
        else if (path.StartsWith(folder + Path.DirectorySeparatorChar) && File.Exists(path))
        {
            body = File.ReadAllBytes(path);
        }
        else
        {
            context.Response.StatusCode = 404;
            body = Encoding.ASCII.GetBytes("not found: " + name);
        }
        Console.WriteLine("Stand-in server: " + context.Request.HttpMethod + " /" + name + " -> " + context.Response.StatusCode + ", " + body.Length + " bytes");
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    // Runs the server alone until standard input ends: Server [folder]
    public static void Main(string[] args)
    {
        Console.WriteLine(Start(args.Length > 0 ? args[0] : DefaultFolder));
        while (Console.ReadLine() != null)
        {
        }
    }
}
