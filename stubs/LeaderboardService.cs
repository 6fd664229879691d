// Stand-in for the game's leaderboard web service: POST stores {"name":..,"time_seconds":..}, GET
// answers the stored entries as a JSON array, fastest first, ten at most. In memory, on a free
// 127.0.0.1 port.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public sealed class LeaderboardService : IDisposable
{
    record Entry(string name, float time_seconds);

    readonly HttpListener listener = new HttpListener();
    readonly List<Entry> entries = new List<Entry>();
    public string Url { get; }

    public LeaderboardService()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Url = $"http://127.0.0.1:{port}/leaderboard";
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            string body = "";
            lock (entries)
            {
                if (context.Request.HttpMethod == "POST")
                {
                    try { entries.Add(JsonSerializer.Deserialize<Entry>(context.Request.InputStream)); }
                    catch (JsonException) { context.Response.StatusCode = 400; }
                }
                else body = JsonSerializer.Serialize(entries.OrderBy(e => e.time_seconds).Take(10));
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }
    }

    public void Dispose() => listener.Close();
}
