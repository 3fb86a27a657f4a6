// Stand-in for the ChestButler plugin: its GUID and the two pull methods the plugin patches.
using System.Runtime.CompilerServices;
using BepInEx;

namespace ChestButler
{
    [BepInPlugin("eksolutions.chestbutler", "ChestButler", "1.0.0")]
    public class ChestButlerPlugin : BaseUnityPlugin { }
}

namespace ChestButler.Core
{
    public static class PullerStorage
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Pull(Container dest, string item) { dest.AddItem(item); }
    }

    public static class Puller
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PullInto(Container dest, string item) { dest.AddItem(item); }
    }
}
