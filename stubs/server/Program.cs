// Stand-in for the game's servers, which can't be had: the game server (user.php) and the level server. It keeps
// its data in memory and answers each POST from its form fields. Requests reach it as a proxy: the setting
// HTTP_PROXY=http://127.0.0.1:PORT. Usage: dotnet run --project stubs/server -- [URL] [COUNTRY]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public class GameServer
{
    class User { public int id; public string name; public int code; }

    readonly Dictionary<string, User> users = new Dictionary<string, User>();
    readonly Dictionary<(int uid, string level), int> times = new Dictionary<(int, string), int>();
    readonly List<(int stamp, string name, string json)> levels = new List<(int, string, string)>();
    readonly Random random = new Random();
    readonly string country;
    int stamp;

    public GameServer(string country) { this.country = country; }

    public static void Main(string[] args)
    {
        // With no arguments it listens on local port 5080 and reports every player's country as
        // RU.
        Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5080", args.Length > 1 ? args[1] : "RU").WaitForShutdown();
    }

    public static WebApplication Start(string url, string country)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        WebApplication app = builder.Build();
        app.Urls.Add(url);
        var server = new GameServer(country);
        app.MapPost("/{**path}", (HttpRequest request) =>
        {
            // Requests can be handled at once, and every branch of Answer reads or changes the
            // shared dictionaries, so each answer runs under one lock.
            lock (server) return server.Answer(request.Form.ToDictionary(f => f.Key, f => f.Value.ToString()));
        });
        app.StartAsync().Wait();
        return app;
    }

    /// <summary>
    /// An unknown dui registers a user on first sight. Ids follow the count, so the first is 1, and
    /// the code has five digits, 10000 to 99999.
    /// </summary>
    User UserOf(string dui)
    {
        if (!users.TryGetValue(dui, out User user))
            users[dui] = user = new User { id = users.Count + 1, name = "Player", code = random.Next(10000, 100000) };
        return user;
    }

    public IResult Answer(Dictionary<string, string> form)
    {
        string F(string key) => form.TryGetValue(key, out string v) ? v : null;
        // Uploads and the level list are checked before the dui check, so they need no dui.
        if (F("lvl_name1") != null && F("lvl") != null)
        {
            levels.Add((++stamp, F("lvl_name1"), F("lvl")));
            return Results.Text("ok");
        }
        if (F("get_lev") != null)
        {
            // A missing or unreadable lasttime parses as 0 and returns every level. With stamps 1
            // to 3 and lasttime 1 the answer is "3|||name2|json2|||name3|json3": the current
            // stamp, then the newer levels.
            int.TryParse(F("lasttime"), out int lasttime);
            IEnumerable<string> newer = levels.Where(l => l.stamp > lasttime).Select(l => "|||" + l.name + "|" + l.json);
            return Results.Text(stamp + string.Concat(newer));
        }
        if (F("dui") == null)
            return Results.BadRequest("no dui");
        User user = UserOf(F("dui"));
        if (F("chname") != null)
        {
            user.name = F("chname");
            return Results.Text("ok");
        }
        // A form carrying lvlname and btime is stored here, so a list request must not also carry
        // btime.
        if (F("lvlname") != null && F("btime") != null)
        {
            int.TryParse(F("btime"), out int btime);
            var key = (user.id, F("lvlname"));
            // The first time for a level is always kept; after that only a lower one replaces it.
            if (!times.TryGetValue(key, out int best) || btime < best) times[key] = btime;
            return Results.Text("ok");
        }
        if (F("get_kod") != null)
            return Results.Text(user.code.ToString());
        // Both tabs get the same list, fastest first, over all users, each marked with the
        // server's one country.
        if (F("lvlname") != null && (F("get_by_myc") != null || F("get_by_allc") != null))
        {
            var list = times.Where(t => t.Key.level == F("lvlname")).OrderBy(t => t.Value).Select(t => new
            {
                name = users.Values.First(u => u.id == t.Key.uid).name,
                country,
                btime = t.Value,
                uid = t.Key.uid
            });
            return Results.Text(JsonSerializer.Serialize(new { wwwbts = list }));
        }
        // Any other request with a dui answers "id|name" and registers the dui if it is new.
        return Results.Text(user.id + "|" + user.name);
    }
}
