// Stand-in for the collection service: the three endpoints this library posts to, on an
// HttpListener bound to this machine. Log messages and booking outcomes are appended to a file.
using System.Net;
using System.Text;
using System.Text.Json;

sealed class CollectionServiceStandIn
{
    private readonly string token;
    private readonly string logPath;
    private readonly HttpListener listener = new HttpListener();

    public CollectionServiceStandIn(string token, string logPath)
    {
        this.token = token;
        this.logPath = logPath;
    }

    public void Start(string url)
    {
        listener.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var context = await listener.GetContextAsync();
                _ = Task.Run(() => Handle(context));
            }
        });
    }

    private void Handle(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
        int status = 404;
        string reply = "";
        using var json = JsonDocument.Parse(body.Length > 0 ? body : "{}");
        if (path.EndsWith("/error/error-log-from-app") || path.EndsWith("/error/info-log-from-app"))
        {
            string kind = path.EndsWith("error-log-from-app") ? "error" : "info";
            Append(kind + ": " + Text(json.RootElement, "ErrorMessage"));
            status = 200;
        }
        else if (path.EndsWith("/integration/afterIntegrationOrder"))
        {
            if (context.Request.Headers["Authorization"] != "Bearer " + token)
            {
                status = 401;
            }
            else
            {
                status = 200;
                json.RootElement.TryGetProperty("Orderid", out var order);
                int orderId = order.ValueKind == JsonValueKind.Number ? order.GetInt32() : 0;
                if (orderId == 0)
                {
                    reply = JsonSerializer.Serialize(new { isSuccess = false, message = "The request names no order" });
                }
                else
                {
                    Append("order " + orderId + ": " + body);
                    reply = JsonSerializer.Serialize(new { isSuccess = true, message = "" });
                }
            }
        }
        byte[] bytes = Encoding.UTF8.GetBytes(reply);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    private static string Text(JsonElement element, string name)
    {
        return element.TryGetProperty(name, out var value) ? value.ToString() : "";
    }

    private void Append(string line)
    {
        Console.WriteLine("collection service: " + line);
        lock (listener)
            File.AppendAllText(logPath, line.Replace("\n", " ") + Environment.NewLine);
    }
}
