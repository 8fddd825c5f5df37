// Stand-in of the PlayMaker plug-in, not the plug-in: a state machine that keeps the events it got.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    [NonSerialized]
    public List<string> receivedEvents = new List<string>();

    public void SendEvent(string eventName)
    {
        receivedEvents.Add(eventName);
    }
}
