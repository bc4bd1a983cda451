// Stand-in for the FAA and NWS web servers that the program downloads from, which cannot be
// reached here. The program asks it, through the setting DRARITIA_WEB_ROOT, for
// <root>/<host><path and query>. It serves the files under www/<host>/<path>, and answers the
// NBM text page (www.weather.gov/mdl/nbm_text) with the bulletins of the stations named in sta,
// one file a station under www/www.weather.gov/mdl/nbm/, inside the page's "demo" element.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public static class WebServer
{
    public static HttpListener Start(int port, string root)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                try
                {
                    Answer(listener.GetContext(), root);
                }
                catch (Exception)
                {
                }
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    private static void Answer(HttpListenerContext context, string root)
    {
        string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
        byte[] body = null;
        if (path == "www.weather.gov/mdl/nbm_text")
        {
            StringBuilder page = new StringBuilder("<html><body><div id=\"demo\"><pre>");
            foreach (string sta in (context.Request.QueryString["sta"] ?? "").Split(','))
            {
                string file = Path.Combine(root, "www.weather.gov", "mdl", "nbm", sta + ".txt");
                if (sta != "" && File.Exists(file))
                    page.Append(File.ReadAllText(file));
            }
            body = Encoding.UTF8.GetBytes(page.Append("</pre></div></body></html>").ToString());
        }
        else if (File.Exists(Path.Combine(root, path)))
        {
            body = File.ReadAllBytes(Path.Combine(root, path));
        }
        context.Response.StatusCode = body == null ? 404 : 200;
        if (body != null)
            context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    static void Main(string[] args)
    {
        Start(int.Parse(args[0]), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "www"));
        Console.WriteLine("Serving on 127.0.0.1:{0}", args[0]);
        Thread.Sleep(Timeout.Infinite);
    }
}
