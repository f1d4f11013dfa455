using System.Reflection.Emit;
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace BetterWagon.Tests
{
    public class BetterWagonTests
    {
        static void Load(string config)
        {
            Directory.CreateDirectory("BepInEx/config");
            File.WriteAllText("BepInEx/config/" + BetterWagon.GUID + ".cfg", config);
            AccessTools.Method(typeof(BetterWagon), "Awake").Invoke(new BetterWagon(), null);
        }

        // Run 25, base 20, load 80; the bodies' masses after the game's update.
        static float[] Pull(bool byLocalPlayer)
        {
            var player = new Player();
            player.GetSkills().m_levels[Skills.SkillType.Run] = 25;
            Player.m_localPlayer = byLocalPlayer ? player : new Player();
            var wagon = new Vagon { m_load = 80 };
            wagon.AttachTo(player);
            AccessTools.Method(typeof(Vagon), "UpdateMass").Invoke(wagon, null);
            return AccessTools.FieldRefAccess<Vagon, Rigidbody[]>("m_bodies")(wagon).Select(body => body.mass).ToArray();
        }

        // Harmony's patches last for the whole process, so the setting off comes first.
        [Fact]
        public void LightensOnlyTheLocalPlayersPullWhenEnabled()
        {
            Load("Enabled = false");
            Assert.Equal(new[] { 50f, 50f }, Pull(byLocalPlayer: true));

            Load("Enabled = true");
            Assert.Equal(new[] { 20f, 20f }, Pull(byLocalPlayer: true));
            Assert.Equal(new[] { 50f, 50f }, Pull(byLocalPlayer: false));

            // The patch stays, but with the setting off it applies the full mass.
            Load("Enabled = false");
            Assert.Equal(new[] { 50f, 50f }, Pull(byLocalPlayer: true));
        }

        static CodeInstruction[] Transpile(params CodeInstruction[] codes) =>
            ((IEnumerable<CodeInstruction>)AccessTools.Method(typeof(BetterWagon.Vagon_Patch), "Transpiler")
                .Invoke(null, new object[] { codes })).ToArray();

        [Fact]
        public void SwapsOnlyTheFirstSetMassAfterARet()
        {
            var setMass = AccessTools.Method(typeof(Vagon), "SetMass");
            var codes = new[] { OpCodes.Call, OpCodes.Ret, OpCodes.Call, OpCodes.Call, OpCodes.Ret }
                .Select(opcode => new CodeInstruction(opcode, opcode == OpCodes.Call ? setMass : null)).ToArray();
            Assert.Equal(new object[] { setMass, null, typeof(BetterWagon).GetMethod("SetMass"), setMass, null },
                Transpile(codes).Select(code => code.operand));

            var none = new[] { new CodeInstruction(OpCodes.Ret), new CodeInstruction(OpCodes.Nop), new CodeInstruction(OpCodes.Ret) };
            Assert.Equal(none, Transpile(none));
        }
    }
}
