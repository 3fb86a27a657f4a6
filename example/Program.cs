// The host's part: load ChestButler and the plugin, then pull each argument into another player's chest.
using BepInEx.Bootstrap;

Chainloader.Load(typeof(ChestButler.ChestButlerPlugin), typeof(ChestButlerPullFix.Plugin));
Container chest = new Container(new ZNetView { Owner = 2 });
foreach (string item in args)
{
    ChestButler.Core.PullerStorage.Pull(chest, item);
}
System.Console.WriteLine("Saved: " + string.Join(", ", chest.Saved));
