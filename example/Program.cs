// Does the game's part: creates the telemetry service, starts it, and sends the stats and events read from standard input.
using System;
using Game.Common.Services;
using Systems.Online.LorveVex;

LorveVexTelemetryService Service = new LorveVexTelemetryService();
ITelemetryService Telemetry = Service;
// Any first argument other than "Epic", case included, selects Steam; the program needs two
// arguments.
Telemetry.SetPlatformID(args[0] == "Epic" ? Service.ValueEpic : Service.ValueSteam);
if (!Telemetry.Init() || !Telemetry.Start(Service.OrcaGameId, args[1]))
{
    Console.WriteLine("Telemetry could not start.");
    return;
}
Console.WriteLine("Availability: {0}, platform: {1}", Telemetry.Availability, Telemetry.GetPlatformID());
string Line;
while ((Line = Console.ReadLine()) != null)
{
    // A count of three keeps the spaces inside the value, so a JSON payload may contain spaces.
    string[] Words = Line.Split(' ', 3);
    bool Sent = Words.Length == 3 && (Words[0] == "stat" ? Telemetry.TrySetStat(Words[1], Words[2]) : Words[0] == "event" && Telemetry.TrySubmitEvent(Words[1], Words[2]));
    Console.WriteLine("{0}: {1}", Sent ? "sent" : "not sent", Line);
}
Telemetry.Shutdown();
