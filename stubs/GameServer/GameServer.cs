// Stand-in for the game's server (and VK's API): an HttpListener on 127.0.0.1:<port>. Paths ending in
// "/game/<name>.php" (any prefix) and "/get_uid.php" are the game's requests (GameApi.cs); paths under
// "/vk/" are VK's API (VkApi.cs); "/fb/photo/<id>.png" is the Facebook stand-in's picture of a user
// (the blank PNG, as for VK). Requests are handled one at a time.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        readonly int port;
        readonly string stateFile;
        readonly object sync = new object();
        State state = new State();
        HttpListener listener;
        Thread thread;

        // One line per request goes here when set.
        public TextWriter Log;

        public GameServer(int port, string stateFile = null)
        {
            this.port = port;
            this.stateFile = stateFile;
        }

        public string Url { get { return "http://127.0.0.1:" + port + "/"; } }

        public void Start()
        {
            if (stateFile != null && File.Exists(stateFile))
                state = JsonConvert.DeserializeObject<State>(File.ReadAllText(stateFile)) ?? new State();
            listener = new HttpListener();
            listener.Prefixes.Add(Url);
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
            thread.Start();
        }

        public void Stop()
        {
            listener?.Close();
            thread?.Join();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; } // the listener was closed
                try { Handle(context); }
                catch (Exception e) { Log?.WriteLine(e); }
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            NameValueCollection fields = HttpUtility.ParseQueryString(request.Url.Query);
            if (request.HasEntityBody)
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    fields.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));

            string path = request.Url.AbsolutePath;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Reply reply;
            lock (sync)
            {
                if (path.StartsWith("/vk/")) reply = Vk(path.Substring(4), fields);
                else if (path.StartsWith("/fb/photo/")) reply = new Reply { Type = "image/png", Body = BlankPng };
                else if (path.EndsWith("/game/" + name) || name == "get_uid.php") reply = Game(name, fields);
                else reply = null;
            }
            reply = reply ?? NotFound("unknown path " + path);
            Log?.WriteLine(request.HttpMethod + " " + path + " " + HttpUtility.UrlDecode(fields.ToString()) + " -> " + reply.Status + " " + (reply.Type == "image/png" ? "png" : Encoding.UTF8.GetString(reply.Body)));

            HttpListenerResponse response = context.Response;
            response.StatusCode = reply.Status;
            response.ContentType = reply.Type;
            response.ContentLength64 = reply.Body.Length;
            response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            response.Close();
        }

        // Writes the state file, if there is one; called after each change.
        void Changed()
        {
            if (stateFile == null) return;
            File.WriteAllText(stateFile + ".tmp", JsonConvert.SerializeObject(state, Formatting.Indented));
            File.Move(stateFile + ".tmp", stateFile, true);
        }

        class Reply
        {
            public int Status = 200;
            public string Type;
            public byte[] Body;
        }

        static Reply Text(string text)
        {
            return new Reply { Type = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes(text) };
        }

        static Reply Json(object value)
        {
            return new Reply { Type = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)) };
        }

        static Reply NotFound(string text)
        {
            Reply reply = Text(text);
            reply.Status = 404;
            return reply;
        }
    }
}
