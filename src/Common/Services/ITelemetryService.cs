/*
 * Declares the contract a telemetry service fulfils: an Init, Start and Shutdown lifecycle, a
 * platform identifier, and calls that record a stat or submit a JSON event, each reporting success
 * as a bool.
 */
namespace Game.Common.Services
{
    public enum ServiceAvailability
    {
        Online,
        Offline
    }

    public interface IServiceInterface
    {
        ServiceAvailability Availability { get; }
    }

    public interface ITelemetryService : IServiceInterface
    {
        bool IsConnected { get; }
        string PlatformName { get; }
        bool Init();
        bool Start(string gameID, string buildID);
        void Shutdown();
        bool TrySetStat(string stateKey, string stateValue);
        bool TrySubmitEvent(string eventKey, string eventDataByJson);
        void SetPlatformID(string id);
        string GetPlatformID();
    }
}
