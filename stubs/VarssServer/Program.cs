// Stand-in for the ad service, not the service itself: an HTTP server on 127.0.0.1 only that
// answers the ad client from the files in a folder, and prints each request on a line.
//   POST /API/VARSS/api.php and /API/VARSS/testapi.php: `launch` answers FOLDER/<appid>.json, or
//   "failed" when there is none; every other action answers "ok".
//   GET /<name>: the file FOLDER/<name>, such as an ad's video; 404 when it is missing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

if (args.Length != 2)
{
    Console.Error.WriteLine("usage: dotnet run --project stubs/VarssServer -- PORT FOLDER");
    return 2;
}
string folder = args[1];
var listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
listener.Start();
Console.WriteLine("ad server stand-in on http://127.0.0.1:" + args[0] + "/, serving " + folder);
while (true)
{
    var context = listener.GetContext();
    var request = context.Request;
    string path = request.Url.AbsolutePath;
    byte[] body = null;
    if (request.HttpMethod == "POST" && (path == "/API/VARSS/api.php" || path == "/API/VARSS/testapi.php"))
    {
        var fields = new StreamReader(request.InputStream).ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries)
            .Select(pair => pair.Split('=', 2)).ToDictionary(pair => WebUtility.UrlDecode(pair[0]), pair => pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : "");
        string action = fields.GetValueOrDefault("action", "");
        Console.WriteLine(path + " " + action + string.Concat(fields.Where(f => f.Key != "action").Select(f => " " + f.Key + "=" + f.Value)));
        string session = Path.Combine(folder, Path.GetFileName(fields.GetValueOrDefault("appid", "")) + ".json");
        body = Encoding.UTF8.GetBytes(action != "launch" ? "ok" : File.Exists(session) ? File.ReadAllText(session) : "failed");
    }
    else
    {
        string file = Path.Combine(folder, Path.GetFileName(path));
        if (request.HttpMethod == "GET" && File.Exists(file))
            body = File.ReadAllBytes(file);
        else
            context.Response.StatusCode = 404;
    }
    if (body != null)
        context.Response.OutputStream.Write(body);
    context.Response.Close();
}
