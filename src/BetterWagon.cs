/*
 * Makes a Valheim wagon's mass depend on the local player's run skill when that player is attached
 * to it. Awake reads the settings and, only when the mod is enabled, applies the Harmony patches.
 * The transpiler rewrites the wagon's UpdateMass so its SetMass call goes to the static SetMass
 * here instead. That method scales the mass and spreads it across the wagon's rigid bodies.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using System.Reflection;
using UnityEngine;

namespace BetterWagon
{
    [BepInPlugin(
        BetterWagon.GUID,
        "Better Wagon Mod", //Mod Name
        Version //Version
    )]
    [BepInProcess("valheim.exe")]
    public class BetterWagon : BaseUnityPlugin
    {
        public const string Version = "1.0.0"; //Version
        public const string GUID = "com.zennenia.betterwagon";

        public static BetterWagon context; //Mod context


        private ConfigEntry<bool> modEnabled; // mod on/off setting
        public static ConfigEntry<int> nexusID; // nexus page mod id



        private readonly Harmony harmony = new Harmony(GUID);

        /// <summary>
        /// Gives read and write access to the wagon's private rigid body array by field name.
        /// </summary>
        private static AccessTools.FieldRef<Vagon, Rigidbody[]> m_bodies =
            AccessTools.FieldRefAccess<Vagon, Rigidbody[]>("m_bodies");

        private static AccessTools.FieldRef<Vagon, ConfigurableJoint> m_attachJoin =
            AccessTools.FieldRefAccess<Vagon, ConfigurableJoint>("m_attachJoin");

        /// <summary>
        /// The transpiler emits this as the call target, so it must stay public and static to be
        /// found.
        /// </summary>
        static MethodInfo setMassMethod = typeof(BetterWagon).GetMethod(nameof(SetMass));

        public static void SetMass(Vagon __instance, float mass)
        {
            float setmass = mass;

            // The enabled setting is read on every call, so when it is off the full incoming mass
            // is used even though the patch stays in place.
            if (__instance.IsAttached(Player.m_localPlayer) && context.modEnabled.Value)
            {
                var skills = Player.m_localPlayer.GetSkills();
                // Lerp clamps the skill factor to 0–1. For example, with a base mass of 20, an
                // incoming mass of 100 and a factor of 0.25, the result is 40.
                setmass = UnityEngine.Mathf.Lerp(__instance.m_baseMass, mass, skills.GetSkillFactor(Skills.SkillType.Run));
            }

            // The mass is split evenly: 40 across 4 bodies gives 10 each. With no bodies, the loop
            // assigns nothing.
            float massPerBody = setmass / m_bodies(__instance).Length;
            foreach (Rigidbody rigidbody in m_bodies(__instance))
            {
                rigidbody.mass = massPerBody;
            }
        }


        private void Awake()
        {
            context = this;
            modEnabled = Config.Bind<bool>("General", "Enabled", true, "Enable this mod");
            nexusID = Config.Bind<int>("General", "NexusID", 570, "Nexus mod ID for updates");

            if (modEnabled.Value)
                harmony.PatchAll();
        }


            [HarmonyPatch(typeof(Vagon))]
        [HarmonyPatch("UpdateMass")]
        public static class Vagon_Patch
        {
            static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
            {


                int patchIndex = -1;
                var codes = new List<CodeInstruction>(instructions);
                for (int i = 0; i < codes.Count; i++)
                {
                    // we must replace the call to set mass
                    if (codes[i].opcode == OpCodes.Ret)
                    {
                        // Once a match is found, the scan stops at the next Ret.
                        if (patchIndex > -1) break;

                        // Scans only between this Ret and the next one.
                        for (int j = i + 1; j < codes.Count; j++)
                        {
                            if (codes[j].opcode == OpCodes.Ret) break;
                            // Matches any call whose target method is named SetMass. Only the
                            // first match is kept.
                            if ((codes[j].operand as MethodInfo)?.Name == "SetMass")
                            {
                                UnityEngine.Debug.Log("Found UpdateMass method");
                                patchIndex = j;
                                break;
                            }
                        }
                    }
                }
                if (patchIndex > -1)
                {
                    UnityEngine.Debug.Log("Patching UpdateMass method");
                    // Only the call is swapped. The wagon and mass already pushed for it become
                    // the two arguments of the static SetMass.
                    codes[patchIndex] = new CodeInstruction(OpCodes.Call, setMassMethod);
                }
                else UnityEngine.Debug.Log("couldn't find SetMass method inside of Update mass method :(");

                return codes.AsEnumerable();
            }
        }
    }
}
