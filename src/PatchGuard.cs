using System;
using BepInEx.Logging;

namespace GrindstoneSkills.PatchGuard
{
    /// <summary>
    /// Every hook runs through here: a fault is logged with the hook's name and goes no further, so the
    /// game's frame goes on.
    /// </summary>
    public static class Guard
    {
        private static readonly ManualLogSource Log = Logger.CreateLogSource("GrindstoneSkills");

        public static void Run<T>(string name, Action<T> hook, T state)
        {
            try
            {
                hook(state);
            }
            catch (Exception e)
            {
                Log.LogError($"{name} failed: {e}");
            }
        }

        public static void Run(string name, Action hook)
        {
            Run(name, _ => hook(), 0);
        }
    }
}
