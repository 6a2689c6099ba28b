namespace UnetDefineData
{
    /// <summary>
    /// Skill state saved when the client loses the battle server, and restored on the next spawn
    /// when isReconnect is set.
    /// </summary>
    public class SkillDataReconnect
    {
        public byte stackSpecialSkill;
        public float cooldownSpecialSkill;
        public float cooldownSupportSkill;
        public bool isReconnect;
    }
}
