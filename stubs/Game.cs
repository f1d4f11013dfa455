// Stand-in for the game's classes that the plug-in reads or patches: only those members.
using UnityEngine;

public class Player
{
    public static Player m_localPlayer;

    public Rigidbody m_body = new Rigidbody();
    private readonly Skills m_skills = new Skills();

    public Skills GetSkills() => m_skills;
}

public class Skills
{
    public enum SkillType { Run }

    public Dictionary<SkillType, float> m_levels = new Dictionary<SkillType, float>();

    public float GetSkillFactor(SkillType skillType) => m_levels.GetValueOrDefault(skillType) / 100f;
}

public class Vagon
{
    public float m_baseMass = 20f;
    public float m_load;

    private Rigidbody[] m_bodies = { new Rigidbody(), new Rigidbody() };
    private ConfigurableJoint m_attachJoin;

    public void AttachTo(Player player) => m_attachJoin = new ConfigurableJoint { connectedBody = player.m_body };

    public bool IsAttached(Player player) => m_attachJoin != null && m_attachJoin.connectedBody == player.m_body;

    private void UpdateMass()
    {
        if (m_bodies.Length == 0)
            return;
        SetMass(m_baseMass + m_load);
    }

    private void SetMass(float mass)
    {
        foreach (Rigidbody body in m_bodies)
            body.mass = mass / m_bodies.Length;
    }
}
