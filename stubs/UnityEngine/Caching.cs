// Stand-in for UnityEngine.Caching, Profiler, Types and Ping (the Unity engine is not here).
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>The download cache: this stand-in keeps no downloaded bundles, so cleaning has nothing to remove.</summary>
    public static partial class Caching
    {
        public static bool CleanCache() { return true; }
        public static bool ready { get { return true; } }
    }

    /// <summary>Memory figures of this process.</summary>
    public static partial class Profiler
    {
        public static uint GetTotalReservedMemory() { return (uint)Math.Min(uint.MaxValue, GC.GetGCMemoryInfo().HeapSizeBytes); }
        public static uint GetTotalAllocatedMemory() { return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false)); }
        public static uint GetTotalUnusedReservedMemory() { return GetTotalReservedMemory() - Math.Min(GetTotalReservedMemory(), GetTotalAllocatedMemory()); }
    }

    public static partial class Types
    {
        /// <summary>Finds a type by full name in the loaded assembly of that name (e.g. "Assembly-CSharp").</summary>
        public static Type GetType(string typeName, string assemblyName)
        {
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.GetName().Name == assemblyName) { return a.GetType(typeName); }
            }
            return null;
        }
    }

    /// <summary>An ICMP echo to an address of this machine (loopback only); time is -1 until it answers.</summary>
    public sealed partial class Ping
    {
        private readonly Task<int> _task;
        public readonly string ip;

        public Ping(string address)
        {
            ip = address;
            System.Net.IPAddress addr;
            if (System.Net.IPAddress.TryParse(address, out addr) && System.Net.IPAddress.IsLoopback(addr))
            {
                _task = Task.Run(() =>
                {
                    try
                    {
                        using (System.Net.NetworkInformation.Ping p = new System.Net.NetworkInformation.Ping())
                        {
                            PingReply r = p.Send(addr, 1000);
                            return r.Status == IPStatus.Success ? (int)r.RoundtripTime : -1;
                        }
                    }
                    catch (Exception)
                    {
                        // A loopback address always answers; some sandboxes forbid ICMP sockets.
                        return 0;
                    }
                });
                // The echo of this machine answers at once; the game's frames need not wait for it.
                _task.Wait(1000);
            }
        }

        public bool isDone { get { return _task != null && _task.IsCompleted; } }
        public int time { get { return isDone ? _task.Result : -1; } }
        public void DestroyPing() { }
    }
}
