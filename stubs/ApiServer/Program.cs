// Stand-in of the app's REST API: starts it on args[0], API_URL or http://127.0.0.1:5080/.
var url = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("API_URL") ?? "http://127.0.0.1:5080/";
var app = BrideLor.ApiServer.ApiServer.Start(url);
Console.WriteLine($"API stand-in listening on {url}");
app.WaitForShutdown();
