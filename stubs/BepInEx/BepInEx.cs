// Stand-in for the BepInEx plug-in loader: the plug-in base class, its attribute, and a logger that
// writes each line to the console.
using System;
using System.Reflection;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin(string GUID, string Name, string Version) : Attribute
    {
        public string GUID = GUID, Name = Name, Version = Version;
    }

    public abstract class BaseUnityPlugin
    {
        protected Logging.ManualLogSource Logger { get; }

        protected BaseUnityPlugin() => Logger = new(GetType().GetCustomAttribute<BepInPlugin>()?.Name ?? GetType().Name);
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource(string sourceName)
    {
        public void LogError(object data) => Console.WriteLine($"[Error  :{sourceName}] {data}");

        public void LogDebug(object data) => Console.WriteLine($"[Debug  :{sourceName}] {data}");
    }
}
