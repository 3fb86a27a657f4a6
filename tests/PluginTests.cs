/*
 * Tests the pull fix plugin through the stub chainloader and read its console output from a
 * captured writer. Chests start owned by player 2, not this client, so an item reaches Saved only
 * if ownership is claimed before the ChestButler pull. The tests also cover loading without
 * ChestButler, the Enabled and Verbose settings, and a chest whose view is invalid.
 */
using System;
using System.IO;
using BepInEx.Bootstrap;
using ChestButler.Core;
using ChestButlerPullFix;
using Xunit;

public class PluginTests
{
    readonly StringWriter log = new StringWriter();

    /// <summary>
    /// Console output, stub log lines included, goes into log, which the assertions search.
    /// </summary>
    public PluginTests() { Console.SetOut(log); }

    static void LoadWithButler() { Chainloader.Load(typeof(ChestButler.ChestButlerPlugin), typeof(Plugin)); }

    static void Set(string key, bool value)
    {
        // Bind on an existing section and key returns the plugin's own entry, so this changes its
        // live setting.
        Chainloader.PluginInfos[Plugin.GUID].Instance.Config.Bind("PullFix", key, false, "").Value = value;
    }

    [Fact]
    public void WithoutChestButlerLoadsAndSkipsPullFixes()
    {
        Chainloader.Load(typeof(Plugin));
        Assert.Contains("[Info] ChestButlerPullFix: ChestButler is not loaded; skipping pull fixes.", log.ToString());
        Assert.DoesNotContain("Patched", log.ToString());
    }

    [Fact]
    public void PullsIntoAnotherPlayersChestAreSaved()
    {
        LoadWithButler();
        Assert.Contains("Patched: ChestButler.Core.PullerStorage.Pull, ChestButler.Core.Puller.PullInto.", log.ToString());
        // Owner 2 is not ZNetView.ThisClient (1), so AddItem drops items unless ownership is
        // claimed first.
        Container pulled = new Container(new ZNetView { Owner = 2 });
        Container pulledInto = new Container(new ZNetView { Owner = 2 });
        PullerStorage.Pull(pulled, "Wood");
        Puller.PullInto(pulledInto, "Stone");
        Assert.Equal(new[] { "Wood" }, pulled.Saved);
        Assert.Equal(new[] { "Stone" }, pulledInto.Saved);
    }

    [Fact]
    public void SettingsDisableTheClaimAndLogIt()
    {
        LoadWithButler();
        Set("Enabled", false);
        ZNetView view = new ZNetView { Owner = 2 };
        Container chest = new Container(view);
        PullerStorage.Pull(chest, "Wood");
        Assert.Equal(2, view.Owner);
        Assert.Empty(chest.Saved);

        Set("Enabled", true);
        Set("Verbose", true);
        Puller.PullInto(chest, "Stone");
        Assert.Equal(new[] { "Stone" }, chest.Saved);
        Assert.Contains("[Info] Claimed destination chest ownership before ChestButler pull.", log.ToString());
    }

    [Fact]
    public void InvalidChestIsLeftAlone()
    {
        LoadWithButler();
        ZNetView view = new ZNetView { Valid = false, Owner = 2 };
        PullerStorage.Pull(new Container(view), "Wood");
        Assert.Equal(2, view.Owner);
    }
}
