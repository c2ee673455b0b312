// Replacement for the DSOnline telemetry SDK: no backend, each event sent goes out as one line through the log callback.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace DSOnline.CSharpIntegration
{
    public class Singleton<T> where T : new()
    {
        private static readonly T Instance = new T();

        public static T GetInstance()
        {
            return Instance;
        }
    }

    public class LogHandler : Singleton<LogHandler>
    {
        public delegate void LogDelegate(string LogChannel, string LogMessage);

        internal LogDelegate Callback;

        public void SetGlobalLogCallback(LogDelegate Callback)
        {
            this.Callback = Callback;
        }
    }

    public class AssertHandler : Singleton<AssertHandler>
    {
        public delegate void AssertDelegate(string Condition, string FunctionName, string FileName, uint Line, string AssertMessage);

        internal AssertDelegate Callback;

        public void SetGlobalAssertCallback(AssertDelegate Callback)
        {
            this.Callback = Callback;
        }
    }

    public class MemoryManager : Singleton<MemoryManager>
    {
        internal bool PoolExists;

        public bool ConstructMemoryPool()
        {
            return PoolExists = true;
        }

        public void Release()
        {
            PoolExists = false;
        }
    }

    public class LayerManager<T> : Singleton<T> where T : new()
    {
        public bool Initialize(bool bUseBackend)
        {
            return MemoryManager.GetInstance().PoolExists;
        }
    }

    public class HTTPManager : LayerManager<HTTPManager>
    {
    }

    public class OnlinePlatformManager : LayerManager<OnlinePlatformManager>
    {
    }

    public class TelemetryManager : Singleton<TelemetryManager>
    {
        private readonly List<Telemetry> Instances = new List<Telemetry>();

        public Telemetry CreateTelemetryInstance()
        {
            Telemetry Instance = new Telemetry(MemoryManager.GetInstance().PoolExists);
            Instances.Add(Instance);
            return Instance;
        }

        public void Release()
        {
            Instances.ForEach(Instance => Instance.Release());
            Instances.Clear();
        }
    }

    public class Telemetry
    {
        public delegate void OnUserSpecificConfigurationAvailableDelegate(string UserSpecificConfigurationJSONString);

        private readonly bool Valid;
        private readonly Dictionary<string, string> State = new Dictionary<string, string>();
        private bool Started;
        private bool Terminated;
        private string GameID;
        private string BuildID;
        private string PlatformIdentifier;

        internal Telemetry(bool Valid)
        {
            this.Valid = Valid;
        }

        public bool IsValid()
        {
            return Valid;
        }

        public bool IsTerminated()
        {
            return Terminated;
        }

        public void SetOnUserSpecificConfigurationAvailableCallback(OnUserSpecificConfigurationAvailableDelegate Callback)
        {
        }

        public void SetOnlinePlatformIdentifier(string Identifier)
        {
            PlatformIdentifier = Identifier;
        }

        public bool Start(string gameID, string buildID)
        {
            if (!Valid || Terminated)
            {
                return false;
            }
            GameID = gameID;
            BuildID = buildID;
            return Started = true;
        }

        public void Release()
        {
            Terminated = true;
        }

        public bool SetStateSerialized(string Key, string JSON)
        {
            if (!CanSend())
            {
                return false;
            }
            State[Key] = JSON;
            return true;
        }

        public bool SubmitSerialized(string Key, string JSON)
        {
            if (!CanSend())
            {
                return false;
            }
            string StateJSON = string.Join(",", State.Select(Entry => JsonSerializer.Serialize(Entry.Key) + ":" + Entry.Value));
            LogHandler.GetInstance().Callback?.Invoke("Telemetry", string.Format(": {{\"game\":{0},\"build\":{1},\"platform\":{2},\"event\":{3},\"data\":{4},\"state\":{{{5}}}}}",
                JsonSerializer.Serialize(GameID), JsonSerializer.Serialize(BuildID), JsonSerializer.Serialize(PlatformIdentifier), JsonSerializer.Serialize(Key), JSON, StateJSON));
            return true;
        }

        private bool CanSend([CallerMemberName] string FunctionName = "", [CallerFilePath] string FileName = "", [CallerLineNumber] int Line = 0)
        {
            if (!Started)
            {
                AssertHandler.GetInstance().Callback?.Invoke("Started", FunctionName, FileName, (uint)Line, "Start was not called");
            }
            return Started && !Terminated;
        }
    }
}
