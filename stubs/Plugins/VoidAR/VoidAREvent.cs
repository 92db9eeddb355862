// Stand-in of the VoidAR SDK's events (VoidAREvent, VoidAREventBehaviour, ITracking): named events dispatched to listeners.
using System;
using System.Collections.Generic;
using UnityEngine;

public class VoidAREvent
{
    public const string READY = "READY";
    public const string END = "END";

    public VoidAREvent(string type, object target, string data) { this.type = type; this.target = target; this.data = data; }

    public string type { get; private set; }
    public object target { get; private set; }
    public string data { get; private set; }
}

/// <summary>A component that dispatches VoidAREvents to the listeners added for their type.</summary>
public class VoidAREventBehaviour : MonoBehaviour
{
    private readonly Dictionary<string, List<Action<VoidAREvent>>> listeners = new Dictionary<string, List<Action<VoidAREvent>>>();

    public void AddEventListener(string type, Action<VoidAREvent> listener)
    {
        List<Action<VoidAREvent>> list;
        if (!listeners.TryGetValue(type, out list)) listeners[type] = list = new List<Action<VoidAREvent>>();
        if (!list.Contains(listener)) list.Add(listener);
    }

    public void RemoveEventListener(string type, Action<VoidAREvent> listener)
    {
        List<Action<VoidAREvent>> list;
        if (listeners.TryGetValue(type, out list)) list.Remove(listener);
    }

    public void DispatchEvent(string type, string data)
    {
        List<Action<VoidAREvent>> list;
        if (!listeners.TryGetValue(type, out list)) return;
        VoidAREvent e = new VoidAREvent(type, this, data);
        foreach (Action<VoidAREvent> l in list.ToArray()) l(e);
    }
}

/// <summary>What a markerless node implements to hear the tracking state.</summary>
public interface ITracking
{
    void SetActive(bool active);
    void UpdateTracking(int stateCode);
}
