// Stand-in for the Unity engine, not the engine: only the members that this project's code,
// its example and its tests call.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Request of an asset; the stand-in looks the asset up at once, and a routine waiting on it
    /// resumes on the next frame.
    /// </summary>
    public class ResourceRequest
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>
        /// Requests the asset put under this path by Engine.PutResource; its asset is null if there is none.
        /// </summary>
        public static ResourceRequest LoadAsync(string aPath)
        {
            Object asset;
            Engine.m_Resources.TryGetValue(aPath, out asset);
            return new ResourceRequest { asset = asset };
        }
    }

    public static class Application
    {
        public static bool isPlaying
        {
            get { return true; }
        }
    }

    public static class Debug
    {
        public static void Log(object aMessage, Object aContext)
        {
            Console.WriteLine(aMessage);
        }

        public static void LogError(object aMessage)
        {
            Console.WriteLine("Error: " + aMessage);
        }
    }
}
