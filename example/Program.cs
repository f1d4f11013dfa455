// The start: does the host's part, loading the plug-in as BepInEx does, then pulls a loaded wagon.
using HarmonyLib;
using UnityEngine;

var plugin = new BetterWagon.BetterWagon();
AccessTools.Method(typeof(BetterWagon.BetterWagon), "Awake").Invoke(plugin, null);

Player.m_localPlayer = new Player();
Player.m_localPlayer.GetSkills().m_levels[Skills.SkillType.Run] = float.Parse(args[0]);
var wagon = new Vagon { m_load = float.Parse(args[1]) };
wagon.AttachTo(Player.m_localPlayer);

// The game updates the wagon's mass each physics step.
AccessTools.Method(typeof(Vagon), "UpdateMass").Invoke(wagon, null);
Rigidbody[] bodies = AccessTools.FieldRefAccess<Vagon, Rigidbody[]>("m_bodies")(wagon);
foreach (Rigidbody body in bodies)
    Console.WriteLine($"body mass: {body.mass}");
Console.WriteLine($"wagon mass: {bodies.Sum(body => body.mass)}");
