// Stand-in for the TalkingData analytics service: an event is printed, not sent.
using System;
using System.Collections.Generic;

public static class TalkingDataGA
{
    public static void OnEvent(string actionId, Dictionary<string, object> parameters)
    {
        Console.WriteLine("analytics: " + actionId);
    }
}
