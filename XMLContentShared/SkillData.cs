/*
 * A skill's text and numbers; BattleOnly and Offensive are strings, not bools.
 */
namespace XMLContentShared
{
    public class SkillData
    {
        public string Name;
        public string Type;
        public string Desc;
        public string BattleOnly;
        public string Offensive;
        public int Cost;
        public int LevelReq;
        public int[] AffectedStats;
    }
}
