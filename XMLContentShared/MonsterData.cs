/*
 * A monster's name, level, battle stats and text fields for battle map, drops and attacks, all
 * plain public fields.
 */
namespace XMLContentShared
{
    public class MonsterData
    {
        public string MonsterName;
        public int Animated;
        public string BattleMap;
        public string DropData;
        public string AttackData;
        public int Level;
        public int MaxHP;
        public int MaxMP;
        public int Str;
        public int Def;
        public int MATK;
        public int Speed;
        public int Stam;
    }
}
