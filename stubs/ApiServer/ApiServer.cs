// Stand-in of the app's REST API: an in-memory store seeded from seed.json.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using static Microsoft.AspNetCore.Http.Results;
using static System.StringComparison;

namespace BrideLor.ApiServer;

public static class ApiServer
{
    public static WebApplication Start(string url)
    {
        var seed = Held = JsonSerializer.Deserialize<Seed>(System.IO.File.ReadAllText(AppContext.BaseDirectory + "seed.json"), new JsonSerializerOptions { IncludeFields = true });
        var files = new ConcurrentDictionary<string, (byte[] Data, string Type)>();
        var tokens = new ConcurrentDictionary<string, User>();
        string Put(byte[] data, string type, string ext)
        {
            var name = Guid.NewGuid().ToString("N") + Path.GetExtension(ext);
            files[name] = (data, type);
            return "files/" + name;
        }
        seed.Jobs.AddRange(seed.Bulk.Select(r => new Job { Id = (int)r[0], Title = (string)r[1], Customer = new() { ["Name"] = (string)r[2] }, Status = (string)r[3], DayOffset = (int)r[4], StartHour = (double)r[5], Workers = [(int)r[6]], Location = (string)r.ElementAtOrDefault(7) }));
        foreach (var j in seed.Jobs)
        {
            j.JobNumber = 1000 + j.Id;
            j.Start = Now.Date.AddDays(j.DayOffset).AddHours(j.StartHour);
            foreach (var n in j.Notes)
            {
                n.Date = Now.Date.AddDays(n.DayOffset);
                n.Files.ForEach(f => f.Url = Put(Convert.FromBase64String(f.Content), "image/png", f.FileName));
            }
        }

        var builder = WebApplication.CreateBuilder(["--hostBuilder:reloadConfigOnChange=false"]);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        var app = builder.Build();
        app.Urls.Add(url);
        app.Use(async (c, next) =>
        {
            var p = c.Request.Path.Value.Trim('/');
            var t = c.Items["t"] = c.Request.Headers.Authorization.ToString().Replace("Bearer ", "");
            if (!tokens.TryGetValue((string)t, out var u) && !(p is "auth/login" or "item" or "track" or "engage" || p.StartsWith("files/")))
            {
                c.Response.StatusCode = 401;
                return;
            }
            c.Items["u"] = u;
            await next();
        });

        Job Find(int id) => seed.Jobs.FirstOrDefault(j => j.Id == id);
        object Appt(Job j) => new { j.Id, j.JobNumber, j.Title, j.Customer, j.Location, j.Status, j.Schedule, j.Start };
        object NoteOut(Note n) => new { n.Text, n.Date, Files = n.Files.Select(f => new { f.FileName, f.Url }) };
        IResult Set(int id, string key)
        {
            var j = Find(id);
            var s = seed.Statuses.FirstOrDefault(s => s.Key.Equals(key, OrdinalIgnoreCase));
            return j == null ? NotFound() : s == null ? BadRequest() : Ok(new { Status = j.Status = s.Key });
        }

        app.MapPost("auth/login", (Input i) =>
        {
            var u = seed.Users.FirstOrDefault(u => u.Email.Equals(i?.UserName, OrdinalIgnoreCase) && u.Password == i.Password);
            var t = Guid.NewGuid().ToString("N");
            return u == null ? Unauthorized() : Ok(new { Token = t, (tokens[t] = u).Profile });
        });
        app.MapPost("auth/logout", (HttpContext c) => tokens.TryRemove((string)c.Items["t"], out _));
        app.MapPost("changepassword", (User u, Input i) =>
        {
            if (string.IsNullOrEmpty(i?.Password))
            {
                return BadRequest();
            }
            u.Password = i.Password;
            return Ok();
        });
        app.MapPost("workerlocation", (User u, Input i) =>
            Print(string.Create(CultureInfo.InvariantCulture, $"location {u.Email} {i?.Latitude},{i?.Longitude}")));
        app.MapGet("workeravailability", (User u) => new
        {
            Availabilities = Enumerable.Range(0, 7).Select(d => new { DayOfWeek = $"{(DayOfWeek)d}", u.Availability.From, u.Availability.To, u.Availability.IsAvailable })
        });
        app.MapGet("jobs", (User u, DateTime? date) => seed.Jobs
            .Where(j => j.Workers.Contains(u.Id) && j.Start.Date == (date ?? DateTime.Today).Date).OrderBy(j => j.Start).Select(Appt));
        app.MapGet("jobs/{id:int}", (int id) => Find(id) is not { } j ? NotFound() : Ok(new
        {
            j.Id, j.JobNumber, j.Title, j.Customer, j.Location, j.Status, j.Schedule, j.Start, j.End, j.Contact,
            GpsPoint = new { j.Latitude, j.Longitude },
            Workers = seed.Users.Where(u => j.Workers.Contains(u.Id)).Select(u => $"{u.Profile["FirstName"]} {u.Profile["LastName"]}"),
            j.Description, j.ServiceItems, j.CustomFields,
            Notes = j.Notes.Select(NoteOut),
            j.Checklist,
            CustomStatuses = seed.Statuses.Where(s => s.Custom).Select(s => new { s.Key, s.Title }),
            j.Signature
        }));
        app.MapGet("jobstatuses", () => seed.Statuses.Select(s => new { s.Key, s.Title }));
        app.MapGet("jobs/search", (string text, string status, int? page, int? pageSize) =>
        {
            var size = pageSize > 0 ? pageSize.Value : 20;
            var q = seed.Jobs.Where(j => $"{j.Title}\n{j.Customer?["Name"]}\n{j.Location}\n{j.JobNumber}".Contains(text ?? "", OrdinalIgnoreCase)
                && (string.IsNullOrEmpty(status) || (status == "Missed" ? j.Status == "Scheduled" && j.Start < DateTime.Today : j.Status.Equals(status, OrdinalIgnoreCase))));
            return new { Jobs = q.OrderByDescending(j => j.Start).Skip((Math.Max(page ?? 1, 1) - 1) * size).Take(size).Select(Appt) };
        });
        app.MapPost("jobs/{id:int}/start", (int id) => Set(id, "InProgress"));
        app.MapPost("jobs/{id:int}/finish", (int id) => Set(id, "ReadyForBilling"));
        app.MapPost("jobs/{id:int}/status", (int id, Input i) => Set(id, i?.Status));
        app.MapGet("notetexts", () => seed.NoteTexts);
        app.MapPost("jobs/{id:int}/notes", async (int id, HttpRequest r) =>
        {
            var j = Find(id);
            var f = r.HasFormContentType ? await r.ReadFormAsync() : FormCollection.Empty;
            var note = new Note { Text = $"{f["text"]}", Date = Now };
            foreach (var x in f.Files)
            {
                using var ms = new MemoryStream();
                await x.CopyToAsync(ms);
                note.Files.Add(new JobFile { FileName = x.FileName, Url = Put(ms.ToArray(), x.ContentType, x.FileName) });
            }
            if (j == null || note.Text.Trim() == "" && note.Files.Count == 0)
            {
                return j == null ? NotFound() : BadRequest();
            }
            lock (j)
            {
                j.Notes = [.. j.Notes, note];
            }
            return Ok(NoteOut(note));
        });
        app.MapPost("signatures/{jobNumber:int}", async (int jobNumber, HttpRequest r) =>
        {
            var j = seed.Jobs.FirstOrDefault(j => j.JobNumber == jobNumber);
            using var ms = new MemoryStream();
            await r.Body.CopyToAsync(ms);
            return j == null ? NotFound() : ms.Length == 0 ? BadRequest()
                : Ok(j.Signature = new { Date = Now, Url = Put(ms.ToArray(), r.ContentType ?? "image/png", ".png") });
        });
        app.MapGet("files/{name}", (string name) => files.TryGetValue(name, out var f) ? Results.File(f.Data, f.Type) : NotFound());
        // Unlike Rollbar's API, this endpoint never checks the access token and only prints the
        // item, without storing it. The reply has the shape of Rollbar's reply, with err 0 and a
        // new uuid.
        app.MapPost("item", async (HttpRequest r) =>
        {
            var d = Get(Parse(await new StreamReader(r.Body).ReadToEndAsync()), "data");
            var m = Get(d, "body.message");
            Print($"rollbar {Text(Get(d, "level"))} {Text(Get(m, "body"), Get(d, "body.trace.exception.message"))} {Text(Get(d, "custom.Email"), Get(m, "Email"))}");
            return new { err = 0, result = new { id = (string)null, uuid = Guid.NewGuid() } };
        });
        // Unlike Mixpanel's endpoints, the project token is not checked and events are only
        // printed. Only the form field data is read, as base64 JSON holding one message or an
        // array of them. The reply is 1 even when that data cannot be parsed.
        app.MapPost("{kind:regex(^(track|engage)$)}", async (string kind, HttpRequest r) =>
        {
            var data = Uri.UnescapeDataString(await new StreamReader(r.Body).ReadToEndAsync()).Split('&').FirstOrDefault(p => p.StartsWith("data="));
            var n = Parse(data?[5..].Replace(' ', '+'), true);
            foreach (var e in n is JsonArray a ? a.ToArray() : [n])
            {
                Print(kind == "track"
                    ? $"mixpanel track {Text(Get(e, "event"))} {Text(Get(e, "properties.distinct_id"))}"
                    : $"mixpanel engage {Text(Get(e, "$distinct_id"))} {Text(Get(e, "$set_once.email"))}");
            }
            return "1";
        });

        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    /// <summary>
    /// What the stand-in holds, for its callers to change.
    /// </summary>
    public static Seed Held { get; private set; }

    /// <summary>
    /// Every line the stand-in prints (locations, Rollbar items, Mixpanel events), for its callers to read.
    /// </summary>
    public static ConcurrentQueue<string> Printed { get; } = new();

    private static void Print(string line)
    {
        Console.WriteLine(line);
        Printed.Enqueue(line);
    }

    private static DateTime Now => DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);

    private static JsonNode Parse(string s, bool base64 = false)
    {
        try
        {
            return JsonNode.Parse(base64 ? Encoding.UTF8.GetString(Convert.FromBase64String(s)) : s, new() { PropertyNameCaseInsensitive = true });
        }
        catch
        {
            return null;
        }
    }

    private static JsonNode Get(JsonNode n, string path)
    {
        foreach (var k in path.Split('.'))
        {
            n = n is JsonObject o ? o[k] : null;
        }
        return n;
    }

    private static string Text(params JsonNode[] nodes) => nodes.FirstOrDefault(n => n != null)?.ToString() ?? "-";
}

public record Input(string UserName, string Password, string Status, double Latitude, double Longitude);

public class Seed
{
    public List<User> Users = [];
    public List<Status> Statuses = [];
    public List<string> NoteTexts = [];
    public List<Job> Jobs = [];
    public List<JsonArray> Bulk = [];
}

public class User
{
    public int Id;
    public string Password;
    public Availability Availability;
    public JsonObject Profile;

    public string Email => (string)Profile["Email"];

    public static ValueTask<User> BindAsync(HttpContext c) => ValueTask.FromResult((User)c.Items["u"]);
}

/// <summary>
/// One technician's working hours, the same on every day; a missing bound does not limit.
/// </summary>
public class Availability
{
    public TimeSpan? From, To;
    public bool IsAvailable;
}

public class Status
{
    public string Key, Title;
    public bool Custom;
}

public class Job
{
    public int Id, JobNumber, DayOffset;
    public string Title, Contact, Location, Status, Description;
    public double Latitude, Longitude, StartHour, Hours = 1;
    public JsonObject Customer;
    public JsonArray ServiceItems = [], CustomFields = [], Checklist = [];
    public List<int> Workers = [];
    public List<Note> Notes = [];
    public object Signature;
    public DateTime Start;

    public DateTime End => Start.AddHours(Hours);

    public string Schedule => string.Create(CultureInfo.InvariantCulture, $"{Start:HH:mm} - {End:HH:mm}");
}

public class Note
{
    public string Text;
    public DateTime Date;
    public double DayOffset;
    public List<JobFile> Files = [];
}

public class JobFile
{
    public string FileName, Url, Content;
}
