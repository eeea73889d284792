// Stand-in for the Wwise sound engine (AkSoundEngine): it plays nothing and writes each posted event
// to standard output.
using System;
using UnityEngine;

public static class AkSoundEngine
{
    static uint lastId;

    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        Console.WriteLine($"[sound] {eventName} on {gameObject.name}");
        return ++lastId;
    }
}
