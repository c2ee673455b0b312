/*
 * Wraps a native telemetry library behind ITelemetryService, keeping one telemetry handle in a
 * static field that every instance of the class shares. Init routes native log and assert output
 * to the Unity console, builds the memory pool, initializes the HTTP and online-platform managers
 * and then creates the handle. Start passes the stored platform ID to the handle and starts it
 * with the game and build IDs, so SetPlatformID has to be called before Start. Stats and events
 * are forwarded only while the handle is valid and not terminated. Shutdown releases the handle,
 * then the telemetry manager, then the memory pool, in that order.
 */
using Game.Common.Services;
using System;
using System.Threading;
using UnityEngine;
using AOT;

namespace Systems.Online.LorveVex
{
    public class LorveVexTelemetryService : ITelemetryService
    {
        // each platform service should identify itself so they can be filtered to the appropriate leaders.
        // consult with a backend engineer for setting this to the correct value, since they need to define these.
        public String OrcaGameId { get { return "Orca"; } }
        public String ValueSteam { get { return "Steam"; } }
        public String ValueEpic { get { return "Epic"; } }

        /// <summary>
        /// Held per instance, unlike the static handle, and null until SetPlatformID is called.
        /// </summary>
        private string PlatformID = null;

        // one instance of the telemetry service for the game
        private static DSOnline.CSharpIntegration.Telemetry SingletonTelemetryInstance = null;

        /// <summary>
        /// Callbacks handed to native code are static and tagged with MonoPInvokeCallback so
        /// ahead-of-time builds can generate the stubs that let native code call back into managed
        /// code.
        /// </summary>
        [MonoPInvokeCallback(typeof(DSOnline.CSharpIntegration.LogHandler.LogDelegate))]
        private static void Log(string LogChannel, string LogMessage)
        {
            Debug.LogFormat("[{0}{1}]", LogChannel, LogMessage);
        }

        [MonoPInvokeCallback(typeof(DSOnline.CSharpIntegration.AssertHandler.AssertDelegate))]
        private static void Assert(string Condition, string FunctionName, string FileName, uint Line, string AssertMessage)
        {
            Debug.LogFormat("Assertion '{0}' failed in {1}() function: {2}. Location: {3}:{4}", Condition, FunctionName, AssertMessage, FileName, Line);
        }

        /// <summary>
        /// Registered in Start; the configuration JSON it receives is ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof(DSOnline.CSharpIntegration.Telemetry.OnUserSpecificConfigurationAvailableDelegate))]
        private static void OnUserSpecificConfigurationAvailable(string UserSpecificConfigurationJSONString)
        {
        }

        public bool Init()
        {
            // Returns true only on the call that creates a valid handle. Once the static field is
            // set, even to an invalid handle, later calls skip all setup and return false.
            try
            {
                // only do setup once, since multiple executions are costly
                if (SingletonTelemetryInstance == null)
                {
                    DSOnline.CSharpIntegration.LogHandler.GetInstance().SetGlobalLogCallback(Log);
                    DSOnline.CSharpIntegration.AssertHandler.GetInstance().SetGlobalAssertCallback(Assert);

                    // create the memory manager pool
                    if (DSOnline.CSharpIntegration.MemoryManager.GetInstance().ConstructMemoryPool())
                    {
                        // initialize the other singletons http and platform service
                        bool bHTTPIsInitialized = DSOnline.CSharpIntegration.HTTPManager.GetInstance().Initialize(false);
                        bool bOnlinePlatformIsInitialized = DSOnline.CSharpIntegration.OnlinePlatformManager.GetInstance().Initialize(false);
                        // Both managers are initialized before either result is checked, so the
                        // platform manager still runs its initialize when the HTTP manager fails.
                        if (bHTTPIsInitialized && bOnlinePlatformIsInitialized)
                        {
                            // create one telemetry instance
                            SingletonTelemetryInstance = DSOnline.CSharpIntegration.TelemetryManager.GetInstance().CreateTelemetryInstance();
                            if (SingletonTelemetryInstance.IsValid())
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                // Any exception thrown during setup is logged and reported as false instead of
                // being propagated to the caller.
                Debug.LogErrorFormat("Unable to initialize Telemetry Service! Defaulting to a null telemetry service.  Exception:\n{0}", e);
                return false;
            }
        }

        public bool Start(string gameID, string buildID)
        {
            if (SingletonTelemetryInstance.IsValid())
            {
                // finish the telemetry configuration
                SingletonTelemetryInstance.SetOnUserSpecificConfigurationAvailableCallback(OnUserSpecificConfigurationAvailable);
                // Passes whatever PlatformID holds at this moment, which is null if SetPlatformID
                // has not run.
                SingletonTelemetryInstance.SetOnlinePlatformIdentifier(PlatformID);
                // start the telemetry instance before starting the platform API
                return SingletonTelemetryInstance.Start(gameID, buildID);
            }
            return false;
        }

        public void Shutdown()
        {
            // Blocks the calling thread for three seconds before any release happens.
            Thread.Sleep(3000);
            // destroy the telemetry instance
            SingletonTelemetryInstance.Release();
            // destroy all Telemetry Manager instances
            DSOnline.CSharpIntegration.TelemetryManager.GetInstance().Release();
            // destroy the memory manager, call this to free the memory when closing the exe
            DSOnline.CSharpIntegration.MemoryManager.GetInstance().Release();
        }

        public bool TrySetStat(string stateKey, string stateValue)
        {
            // The value is wrapped in double quotes so it is sent as a serialized string, for
            // example 42 goes out as "42" with the quotes. The && chain short-circuits, so nothing
            // is sent once the handle is invalid or terminated.
            return SingletonTelemetryInstance.IsValid() && !SingletonTelemetryInstance.IsTerminated() && SingletonTelemetryInstance.SetStateSerialized(stateKey, "\"" + stateValue + "\"");
        }

        public bool TrySubmitEvent(string eventKey, string eventDataByJson)
        {
            // Event data is passed through unchanged, so the caller must supply already serialized
            // JSON.
            return SingletonTelemetryInstance.IsValid() && !SingletonTelemetryInstance.IsTerminated() && SingletonTelemetryInstance.SubmitSerialized(eventKey, eventDataByJson);
        }

        public void SetPlatformID(String id)
        {
            PlatformID = id;
        }

        public string GetPlatformID()
        {
            return PlatformID;
        }

        #region ITelemetryService
        /// <summary>
        /// Availability, IsConnected and PlatformName return fixed values (Online, false and an
        /// empty name) whatever the handle's state.
        /// </summary>
        ServiceAvailability IServiceInterface.Availability
        {
            get
            {
                return ServiceAvailability.Online;
            }
        }

        public bool IsConnected
        {
            get
            {
                return false;
            }
        }

        public string PlatformName
        {
            get
            {
                return "";
            }
        }
        #endregion ITelemetryService
    }
}
