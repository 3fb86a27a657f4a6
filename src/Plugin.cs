/*
 * When the ChestButler plugin is loaded, adds a Harmony prefix to two of its pull methods that
 * makes the local peer owner of the destination container's network view before the pull runs.
 * Awake binds the config, looks up both methods by name in ChestButler's assembly, and patches
 * each one it finds. The ClaimDest prefix reads the static config entries and log that Awake sets,
 * so Awake must run before any patched call. Harmony fills the prefix's dest argument by matching
 * the parameter name of the patched method.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace ChestButlerPullFix
{
    [BepInPlugin(GUID, NAME, VERSION)]
    [BepInDependency("eksolutions.chestbutler", BepInDependency.DependencyFlags.SoftDependency)]
    public class Plugin : BaseUnityPlugin
    {
        public const string GUID = "dordaren.chestbutlerpullfix";
        public const string NAME = "ChestButlerPullFix";
        public const string VERSION = "1.0.0";

        static ConfigEntry<bool> Enabled;
        static ConfigEntry<bool> Verbose;
        static ManualLogSource Log;

        /// <summary>
        /// Set on the first caught exception, so later failures are not logged and a repeated
        /// failure cannot flood the log on every pull.
        /// </summary>
        private static bool _loggedException;

        private void Awake()
        {
            Log = Logger;
            Enabled = Config.Bind("PullFix", "Enabled", true, "Claim ownership of the destination chest before a ChestButler pull so the pulled items are saved; prevents item loss when another player owned the chest.");
            Verbose = Config.Bind("PullFix", "Verbose", false, "Log each destination chest ownership claim.");

            // Without ChestButler, this returns before any patching, so ClaimDest is never
            // installed.
            if (!Chainloader.PluginInfos.ContainsKey("eksolutions.chestbutler"))
            {
                Log.LogInfo("ChestButlerPullFix: ChestButler is not loaded; skipping pull fixes.");
                return;
            }

            // The types are looked up by full name in the running plugin's assembly. A target that
            // cannot be found gives a null method, and the checks below skip that patch with a
            // warning.
            Assembly butlerAssembly = Chainloader.PluginInfos["eksolutions.chestbutler"].Instance.GetType().Assembly;
            MethodInfo pullerStoragePull = AccessTools.Method(butlerAssembly.GetType("ChestButler.Core.PullerStorage"), "Pull");
            MethodInfo pullerPullInto = AccessTools.Method(butlerAssembly.GetType("ChestButler.Core.Puller"), "PullInto");

            Harmony harmony = new Harmony(GUID);
            HarmonyMethod claimDest = new HarmonyMethod(typeof(Plugin), "ClaimDest");
            List<string> patched = new List<string>();

            if (pullerStoragePull != null)
            {
                harmony.Patch(pullerStoragePull, prefix: claimDest);
                patched.Add("ChestButler.Core.PullerStorage.Pull");
            }
            else
            {
                Log.LogWarning("ChestButler.Core.PullerStorage.Pull not found; skipping patch.");
            }

            if (pullerPullInto != null)
            {
                harmony.Patch(pullerPullInto, prefix: claimDest);
                patched.Add("ChestButler.Core.Puller.PullInto");
            }
            else
            {
                Log.LogWarning("ChestButler.Core.Puller.PullInto not found; skipping patch.");
            }

            Log.LogInfo("ChestButlerPullFix " + VERSION + " loaded. Patched: " + (patched.Count > 0 ? string.Join(", ", patched) : "none") + ".");
        }

        /// <summary>
        /// The prefix returns void, so the original pull always runs after it, whether or not the
        /// claim succeeded.
        /// </summary>
        static void ClaimDest(Container dest)
        {
            try
            {
                if (!Enabled.Value)
                {
                    return;
                }
                if (dest == null)
                {
                    return;
                }

                // The m_nview field is read by reflection on each call. A null or invalid view
                // ends the claim quietly.
                ZNetView zNetView = (ZNetView)AccessTools.Field(typeof(Container), "m_nview").GetValue(dest);
                if (zNetView == null || !zNetView.IsValid())
                {
                    return;
                }

                // The claim happens only when another peer owns the view, so a chest the local
                // peer already owns is left as it is.
                if (!zNetView.IsOwner())
                {
                    zNetView.ClaimOwnership();
                    if (Verbose.Value)
                    {
                        Log.LogInfo("Claimed destination chest ownership before ChestButler pull.");
                    }
                }
            }
            catch (Exception exception)
            {
                // Catching every exception keeps failures inside the prefix, so the patched pull
                // still proceeds.
                if (!_loggedException)
                {
                    _loggedException = true;
                    Log.LogWarning(string.Format("ChestButler destination ownership claim failed: {0}", exception));
                }
            }
        }
    }
}
