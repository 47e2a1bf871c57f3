// Stand-in for the mixpanel-csharp package: builds Mixpanel track/engage messages and sends them
// through the configured serializer and HTTP poster.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Mixpanel
{
    public class MixpanelConfig
    {
        public Func<object, string> SerializeJsonFn { get; set; }

        public Func<string, string, bool> HttpPostFn { get; set; }
    }

    public class MixpanelClient
    {
        private readonly string _token;
        private readonly MixpanelConfig _config;

        public MixpanelClient(string token, MixpanelConfig config)
        {
            _token = token;
            _config = config;
        }

        public static string Endpoint { get; set; } = "http://127.0.0.1:5080/";

        public bool Track(string @event, object distinctId, object properties)
        {
            var props = ToDictionary(properties);
            props["token"] = _token;
            props["distinct_id"] = distinctId;
            props["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return Send("track", new Dictionary<string, object> { ["event"] = @event, ["properties"] = props });
        }

        public bool PeopleSetOnce(object distinctId, object properties) => Send("engage", new Dictionary<string, object>
        {
            ["$token"] = _token,
            ["$distinct_id"] = distinctId,
            ["$set_once"] = ToDictionary(properties),
        });

        private static Dictionary<string, object> ToDictionary(object properties) => properties is IDictionary<string, object> dictionary
            ? new Dictionary<string, object>(dictionary)
            : properties?.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name, p => p.GetValue(properties)) ?? new Dictionary<string, object>();

        private bool Send(string path, object message)
        {
            try
            {
                // A null config, serializer or poster makes this throw, and the call then returns
                // false. In that case the library would use its own JSON serializer and HTTP post.
                var data = Convert.ToBase64String(Encoding.UTF8.GetBytes(_config.SerializeJsonFn(message)));
                return _config.HttpPostFn(Endpoint + path, "data=" + Uri.EscapeDataString(data));
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
