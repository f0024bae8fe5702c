// Stand-in for the game's servers: a plain local HTTP server and UDP socket on 127.0.0.1.
// HTTP serves the texts TextManager asks for (i18n/toXML.php?lang=..), the images ImageManager
// downloads (images/<category>/<file>) from the www folder beside the program, 200 on the root
// (InternetChecker's ping) and 404 for anything else. UDP answers NetworkManager's greeting.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class LocalGameServers : IDisposable
{
    public const string Greeting = "Is anybody there?";
    public const string GreetingReply = "Hello from the local game server";

    private HttpListener http;
    private UdpClient udp;
    private string wwwRoot;

    public int HttpPort { get; private set; }
    public int UdpPort { get; private set; }
    public string UrlRoot { get { return "http://127.0.0.1:" + HttpPort + "/"; } }
    public string ImageUrlRoot { get { return UrlRoot + "images"; } }

    public LocalGameServers(string wwwRoot = null)
    {
        this.wwwRoot = wwwRoot ?? Path.Combine(AppContext.BaseDirectory, "www");
    }

    public void Start()
    {
        for (int attempt = 0; http == null; attempt++)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            try
            {
                listener.Start();
                http = listener;
                HttpPort = port;
            }
            catch (HttpListenerException)
            {
                listener.Close();
                if (attempt >= 10)
                {
                    throw;
                }
            }
        }
        udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        UdpPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;

        new Thread(ServeHttp) { IsBackground = true, Name = "LocalGameServers.Http" }.Start();
        new Thread(ServeUdp) { IsBackground = true, Name = "LocalGameServers.Udp" }.Start();
    }

    public void Dispose()
    {
        if (http != null)
        {
            http.Close();
        }
        if (udp != null)
        {
            udp.Close();
        }
    }

    private void ServeHttp()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = http.GetContext();
            }
            catch (Exception)
            {
                return; // stopped
            }
            ThreadPool.QueueUserWorkItem(_ => Answer(context));
        }
    }

    private void Answer(HttpListenerContext context)
    {
        try
        {
            string path = context.Request.Url.AbsolutePath;
            int status = 200;
            string contentType = "text/plain";
            byte[] body;
            if (path == "/")
            {
                body = Encoding.UTF8.GetBytes("OK");
            }
            else if (path == "/i18n/toXML.php")
            {
                string lang = context.Request.QueryString["lang"] ?? string.Empty;
                body = ReadFile(Path.Combine("i18n", lang + ".xml"));
                contentType = "text/xml; charset=utf-8";
            }
            else if (path.StartsWith("/images/"))
            {
                body = ReadFile(Uri.UnescapeDataString(path.Substring(1)));
                contentType = path.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? "image/png" : "image/jpeg";
            }
            else
            {
                body = null;
            }
            if (body == null)
            {
                status = 404;
                contentType = "text/plain";
                body = Encoding.UTF8.GetBytes("Not found");
            }
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
        catch (Exception)
        {
            context.Response.Abort();
        }
    }

    // The bytes of a file of the www folder, or null when it is absent.
    private byte[] ReadFile(string relativePath)
    {
        string fullPath = Path.Combine(wwwRoot, relativePath);
        return File.Exists(fullPath) ? File.ReadAllBytes(fullPath) : null;
    }

    private void ServeUdp()
    {
        while (true)
        {
            IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
            byte[] received;
            try
            {
                received = udp.Receive(ref sender);
            }
            catch (SocketException)
            {
                continue; // e.g. a previous reply's port was closed
            }
            catch (ObjectDisposedException)
            {
                return; // stopped
            }
            if (Encoding.ASCII.GetString(received) == Greeting)
            {
                byte[] reply = Encoding.ASCII.GetBytes(GreetingReply);
                try
                {
                    udp.Send(reply, reply.Length, sender);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
