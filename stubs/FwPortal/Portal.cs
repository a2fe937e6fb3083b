// Stand-in for the app's server: it answers only the calls that the app makes, keeps what it is sent and prints each request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;

namespace FwPortal
{
    public class Portal : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public Portal(string url)
        {
            Url = url.TrimEnd('/');
            _listener.Prefixes.Add(Url + "/");
        }

        public string Url { get; }
        public List<(int AlarmId, int Status)> Feedback { get; } = new List<(int, int)>();
        /// <summary>Push token of each device id.</summary>
        public Dictionary<string, string> PushTokens { get; } = new Dictionary<string, string>();
        /// <summary>Refresh token that the server handed to each device id.</summary>
        public Dictionary<string, string> RefreshTokens { get; } = new Dictionary<string, string>();
        public event Action<string> Printed;

        public static async Task Main(string[] args)
        {
            var port = args.Length > 1 && args[0] == "--port" ? args[1] : "5080";
            using var portal = new Portal("http://127.0.0.1:" + port);
            portal.Printed += Console.WriteLine;
            portal.Start();
            Console.WriteLine("portal: listening on " + portal.Url);
            await Task.Delay(-1);
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await _listener.GetContextAsync();
                    }
                    catch (Exception) when (!_listener.IsListening)
                    {
                        return;
                    }
                    Handle(context);
                }
            });
        }

        private void Handle(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            var body = JsonDocument.Parse(new StreamReader(context.Request.InputStream).ReadToEnd()).RootElement;
            object answer = new { };
            lock (this)
            {
                switch (path)
                {
                    case "/api/v2/alarm/feedback":
                        Feedback.Add((body.GetProperty("AlarmId").GetInt32(), body.GetProperty("Status").GetInt32()));
                        Print($"alarm {Feedback[^1].AlarmId} feedback status {Feedback[^1].Status}");
                        break;
                    case "/api/v3/authentication/pushtoken":
                        PushTokens[body.GetProperty("DeviceId").GetString()] = body.GetProperty("Token").GetString();
                        Print($"push token of device {body.GetProperty("DeviceId").GetString()} ({body.GetProperty("DeviceType").GetString()}): {body.GetProperty("Token").GetString()}");
                        break;
                    case "/api/v3/authentication/refreshtoken":
                        var deviceId = body.GetProperty("DeviceId").GetString();
                        RefreshTokens[deviceId] = Guid.NewGuid().ToString("N");
                        Print($"refresh token of device {deviceId} renewed: {RefreshTokens[deviceId]}");
                        answer = new { RefreshToken = RefreshTokens[deviceId] };
                        break;
                    default:
                        Print("unknown request " + path);
                        context.Response.StatusCode = 404;
                        break;
                }
            }
            using (var writer = new StreamWriter(context.Response.OutputStream))
            {
                writer.Write(JsonSerializer.Serialize(answer));
            }
            context.Response.Close();
        }

        private void Print(string line) => Printed?.Invoke("portal: " + line);

        public void Dispose() => _listener.Close();
    }
}
