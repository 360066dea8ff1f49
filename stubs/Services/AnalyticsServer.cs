// Stand-in for the analytics servers: keeps each event with its parameters, in order, and logs it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BrataRen.Framework.Services.Analytics;

public class AnalyticsServer : IProvider
{
    public readonly List<KeyValuePair<string, Dictionary<string, object>>> events = new List<KeyValuePair<string, Dictionary<string, object>>>();

    public void Awake() { }
    public void Start() { }
    public void Destroy() { }

    public void Send(string name, Dictionary<string, object> parameters)
    {
        events.Add(new KeyValuePair<string, Dictionary<string, object>>(name, parameters));
        Debug.Log("[analytics] " + name + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
    }
}
