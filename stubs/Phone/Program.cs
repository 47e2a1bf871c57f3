// The phone stand-in's start: runs the app against the API stand-in, prints each page as it is
// shown, and takes a person's actions as lines (see Usage); an empty line ends it.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Acr.UserDialogs;
using Plugin.Geolocator;
using Xamarin.Essentials;
using Xamarin.Forms;

const string Usage = "tap <text> | type <field>=<text> | toggle <label> | pick <item> | date <yyyy-MM-dd> | menu | back | scroll | refresh"
    + " | answer <text> | gps <lat> <lon> | offline | online | draw <x,y x,y;x,y ...> | show; an empty line quits";

string Setting(int index, string variable) => args.Length > index ? args[index] : Environment.GetEnvironmentVariable(variable);

var apiUrl = Setting(0, "API_URL") ?? "http://127.0.0.1:5080/";
var phone = Phone.Phone.Start(apiUrl, Setting(1, "ROLLBAR_URL"), Setting(2, "MIXPANEL_URL"));
Console.WriteLine($"[phone] app started against {apiUrl}; {Usage}");

while (true)
{
    Thread.Sleep(1000);
    Console.WriteLine(string.Join(Environment.NewLine + "  ", phone.Screen()));
    var line = Console.ReadLine();
    if (string.IsNullOrWhiteSpace(line))
    {
        break;
    }

    var command = line.Split(' ', 2)[0];
    var rest = line.Length > command.Length ? line.Substring(command.Length + 1) : "";
    try
    {
        switch (command)
        {
            case "tap": phone.Tap(rest); break;
            case "type": phone.Type(rest.Split('=', 2)[0], rest.Split('=', 2)[1]); break;
            case "toggle": phone.Toggle(rest); break;
            case "pick": phone.Pick(rest); break;
            case "date": phone.PickDate(DateTime.ParseExact(rest, "yyyy-MM-dd", CultureInfo.InvariantCulture)); break;
            case "menu": phone.OpenMenu(); break;
            case "back": phone.Back(); break;
            case "scroll": phone.ScrollToEnd(); break;
            case "refresh": phone.PullToRefresh(); break;
            case "answer": UserDialogs.Answers.Enqueue(rest); break;
            case "gps":
                var position = rest.Split(' ').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                CrossGeolocator.Current.SetPosition(position[0], position[1]);
                break;
            // Xamarin.Essentials gives NetworkAccess no setter; here it is set to stand for losing
            // or regaining the network.
            case "offline": Connectivity.NetworkAccess = NetworkAccess.None; break;
            case "online": Connectivity.NetworkAccess = NetworkAccess.Internet; break;
            case "draw":
                phone.Draw(rest.Split(';').Select(stroke => stroke.Trim().Split(' ').Select(p => p.Split(','))
                    .Select(p => new Point(double.Parse(p[0], CultureInfo.InvariantCulture), double.Parse(p[1], CultureInfo.InvariantCulture))).ToArray()).ToArray());
                break;
            case "show": break;
            default: Console.WriteLine(Usage); break;
        }
    }
    catch (Exception e)
    {
        Console.WriteLine("[phone] " + e.Message);
    }
}
