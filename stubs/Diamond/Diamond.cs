// Stand-in for the native Diamond usage-monitoring library (Diamond_NS.Diamond and the C++/CLI Module1
// functions) behind 001_diamonddotnet. It sends nothing anywhere: it counts the features reported to it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Diamond_NS
{
    [StructLayout(LayoutKind.Sequential, Size = 56)]
    public struct Diamond
    {
        public int Handle;
    }
}

public static unsafe class Module1
{
    private static readonly Dictionary<int, List<string>> Sessions = new Dictionary<int, List<string>>();
    private static int _nextHandle;

    public static void* @new(ulong size) { return (void*)Marshal.AllocHGlobal((IntPtr)(long)size); }

    public static void delete(void* memory) { Marshal.FreeHGlobal((IntPtr)memory); }

    /// <summary>Constructs the monitor in the given memory and opens its session.</summary>
    public static Diamond_NS.Diamond* aef(Diamond_NS.Diamond* memory)
    {
        lock (Sessions)
        {
            memory->Handle = ++_nextHandle;
            Sessions[memory->Handle] = new List<string>();
        }
        return memory;
    }

    /// <summary>Records one use of a feature in the monitor's session.</summary>
    public static void reportFeature(Diamond_NS.Diamond* diamond, string feature)
    {
        lock (Sessions)
        {
            List<string> features;
            if (Sessions.TryGetValue(diamond->Handle, out features)) features.Add(feature);
        }
    }

    /// <summary>Ends the monitor's session with the given exit code; returns the features it recorded.</summary>
    public static IList<string> logEnd(Diamond_NS.Diamond* diamond, int exitCode)
    {
        lock (Sessions)
        {
            List<string> features;
            if (!Sessions.TryGetValue(diamond->Handle, out features)) return new string[0];
            Sessions.Remove(diamond->Handle);
            return features;
        }
    }

    /// <summary>Destroys the monitor and frees its memory.</summary>
    public static void destroy(Diamond_NS.Diamond* diamond)
    {
        logEnd(diamond, 0);
        delete(diamond);
    }
}
