/*
 * Drives one service through its whole lifecycle with console output captured: a submit before
 * Start fails and logs only an assertion, a stat then an event after Start yield one JSON line
 * carrying both, and after Shutdown submits fail without logging and Init fails.
 */
using System;
using System.IO;
using Game.Common.Services;
using Systems.Online.LorveVex;
using Xunit;

public class LorveVexTelemetryServiceTests
{
    [Fact]
    public void TelemetryLifecycle()
    {
        StringWriter Log = new StringWriter();
        // This is redirected before the service is created, so console output written later can be
        // searched in Log.
        Console.SetOut(Log);
        LorveVexTelemetryService Service = new LorveVexTelemetryService();
        ITelemetryService Telemetry = Service;
        Assert.True(Telemetry.Init());

        Assert.False(Telemetry.TrySubmitEvent("early", "{}"));
        Assert.Contains("Assertion 'Started' failed in SubmitSerialized() function: Start was not called", Log.ToString());
        Assert.DoesNotContain("[Telemetry", Log.ToString());

        Telemetry.SetPlatformID(Service.ValueSteam);
        Assert.True(Telemetry.Start(Service.OrcaGameId, "1.2"));
        Assert.True(Telemetry.TrySetStat("level", "3"));
        Assert.True(Telemetry.TrySubmitEvent("match_end", "{\"score\":5}"));
        Assert.Contains("[Telemetry: {\"game\":\"Orca\",\"build\":\"1.2\",\"platform\":\"Steam\",\"event\":\"match_end\",\"data\":{\"score\":5},\"state\":{\"level\":\"3\"}}]", Log.ToString());

        Telemetry.Shutdown();
        Assert.False(Telemetry.TrySubmitEvent("late", "{}"));
        Assert.DoesNotContain("late", Log.ToString());
        Assert.False(Telemetry.Init());
    }
}
