// A stand-in for the app's web server and the SMS service it names, written from what
// src/APIQueryHelper.cs and src/HttpRequest.cs post and read. It answers from data.json ("{host}"
// there becomes its own address), keeps points and paid contents in memory, logs every request and
// serves files/** (thumbnails, songs, chapter bundles). Billing takes no money: content_purchase
// answers unpaid unless a test has called MarkPaid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ApiServer
{
    /// <summary>
    /// Runs the server on 127.0.0.1; every endpoint replies with a QueryResult envelope.
    /// </summary>
    public class Server
    {
        public string Url;
        public List<string> Log = new List<string>();
        internal WebApplication app;
        private JsonObject data;
        private string key;
        private static readonly JsonSerializerOptions plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private readonly HashSet<string> paid = new HashSet<string>();
        private readonly Dictionary<string, int> points = new Dictionary<string, int>();

        /// <summary>
        /// Starts on the port, or on a free one when it is 0.
        /// </summary>
        public static Server Start(int port)
        {
            Server server = new Server();
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = Folder });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            server.app = builder.Build();
            server.app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(Folder, "files")), RequestPath = "/files", ServeUnknownFileTypes = true });
            server.app.MapPost("/{name}", server.Handle);
            server.app.StartAsync().Wait();
            server.Url = server.app.Urls.First() + "/";
            server.data = Data(server.Url);
            server.key = (string)server.data["Key"];
            return server;
        }

        public void Stop()
        {
            this.app.StopAsync().Wait();
            this.app.DisposeAsync().AsTask().Wait();
        }

        /// <summary>
        /// For tests only: the content counts as bought from now on.
        /// </summary>
        public void MarkPaid(string contentId)
        {
            lock (this)
            {
                this.paid.Add(contentId);
            }
        }

        internal static string Folder
        {
            get
            {
                for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                {
                    string path = Path.Combine(dir.FullName, "stubs", "ApiServer");
                    if (File.Exists(Path.Combine(path, "data.json")))
                        return path;
                }
                throw new FileNotFoundException("stubs/ApiServer/data.json");
            }
        }

        internal static JsonObject Data(string host)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(Folder, "data.json")).Replace("{host}", host)).AsObject();
        }

        private async Task<IResult> Handle(HttpContext context, string name)
        {
            IFormCollection form = context.Request.HasFormContentType ? await context.Request.ReadFormAsync() : FormCollection.Empty;
            JsonObject reply;
            lock (this)
            {
                string line = name + " " + string.Join(" ", form.Select(f => f.Key + "=" + f.Value));
                this.Log.Add(line);
                Console.WriteLine(line);
                try
                {
                    reply = this.Answer(name, form);
                }
                catch (Refusal e)
                {
                    reply = new JsonObject { ["status"] = e.Status, ["error"] = e.Message, ["encrypt"] = false };
                }
                catch (FormatException e)
                {
                    reply = new JsonObject { ["status"] = 2, ["error"] = e.Message, ["encrypt"] = false };
                }
            }
            return Results.Text(reply.ToJsonString(plain), "application/json; charset=utf-8");
        }

        private JsonObject Answer(string name, IFormCollection form)
        {
            switch (name)
            {
                case "get_info":
                    Need(form, "deviceid", "platform", "version", "source");
                    JsonObject info = this.data["Info"].DeepClone().AsObject();
                    info["Basics"]["Points"] = this.Points(form["deviceid"]);
                    foreach (string list in new[] { "ObjectCards", "WordCards", "Cartoons" })
                    {
                        foreach (JsonNode chapter in info[list].AsArray())
                        {
                            if (this.paid.Contains(chapter["Id"].ToString()))
                                chapter["Locked"] = false;
                        }
                    }
                    return new JsonObject { ["status"] = 0, ["encrypt"] = true, ["encryptmsg"] = XXTEA.NetEncrypt(info.ToJsonString(plain), this.key) };
                case "get_music":
                case "get_musicbyname":
                    Need(form, "pageSize", "categoryId", name == "get_music" ? "pageIndex" : "name");
                    int size = int.Parse(form["pageSize"]);
                    int skip = name == "get_music" ? (int.Parse(form["pageIndex"]) - 1) * size : 0;
                    IEnumerable<JsonNode> songs = this.data["Songs"].AsArray().Where(s => s["CategoryId"].ToString() == form["categoryId"]);
                    if (name == "get_musicbyname")
                        songs = songs.Where(s => s["Name"].ToString().Contains(form["name"]));
                    return Reply(new JsonArray(songs.Skip(skip).Take(size).Select(s => s.DeepClone()).ToArray()));
                case "feedback":
                    this.Device(form, "content");
                    return Reply("感谢您的反馈！\nThank you for your feedback!");
                case "awardpoints":
                    this.Device(form, "points", "source");
                    this.points[form["deviceid"]] = this.Points(form["deviceid"]) + int.Parse(form["points"]);
                    return Reply(this.Points(form["deviceid"]).ToString());
                case "content_purchase":
                    this.Device(form, "contentsId", "contentType");
                    int.Parse(form["contentType"]);
                    string[] ids = form["contentsId"].ToString().Split(',');
                    if (!ids.All(this.paid.Contains))
                        throw new Refusal(3, "未付款，内容仍未解锁。\nNot paid: the content stays locked.");
                    return Reply(new JsonArray(ids.Select(id => (JsonNode)id).ToArray()));
                case "get_realdownloadurl":
                    Need(form, "url");
                    JsonNode movie = this.data["Movies"][form["url"].ToString()];
                    if (movie == null)
                        throw new Refusal(4, "没有这个地址。\nUnknown address.");
                    return Reply(new JsonObject { ["url"] = movie.ToString() });
                case "sms":
                    Need(form, "mobile");
                    return Reply("验证码已发送。\nThe code has been sent.");
                default:
                    throw new Refusal(5, "No such endpoint: " + name);
            }
        }

        private static JsonObject Reply(JsonNode msg)
        {
            return new JsonObject { ["status"] = 0, ["encrypt"] = false, ["msg"] = msg };
        }

        private static void Need(IFormCollection form, params string[] names)
        {
            foreach (string name in names)
            {
                if (string.IsNullOrEmpty(form[name]))
                    throw new Refusal(1, "缺少参数 " + name + "\nMissing field " + name);
            }
        }

        /// <summary>
        /// A call from a device: the salt must be its id encrypted with the shared key.
        /// </summary>
        private void Device(IFormCollection form, params string[] names)
        {
            Need(form, "deviceid", "salt");
            Need(form, names);
            if (XXTEA.NetDecrypt(form["salt"].ToString(), this.key) != form["deviceid"])
                throw new Refusal(2, "设备校验失败。\nUnknown device.");
        }

        private int Points(string deviceId)
        {
            int value;
            this.points.TryGetValue(deviceId, out value);
            return value;
        }

        private class Refusal : Exception
        {
            public int Status;

            public Refusal(int status, string error) : base(error)
            {
                this.Status = status;
            }
        }
    }

    /// <summary>
    /// `dotnet run --project stubs/ApiServer`: the server on the port data.json names.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Server server = Server.Start((int)Server.Data("")["Port"]);
            Console.WriteLine("ApiServer listening on " + server.Url);
            server.app.WaitForShutdown();
        }
    }
}
