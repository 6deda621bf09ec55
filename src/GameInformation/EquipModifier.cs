/*
 * Holds per-stat bonuses from equipment in nine public integer fields. Positional constructor
 * arguments take def before matk, unlike the field order.
 */
namespace test.GameInformation
{
    public struct EquipModifier
    {
        public int hp, mp, maxhp, maxmp, str, matk, def, speed, stam;

        public EquipModifier(int hp, int mp, int maxhp, int maxmp, int str, int def, int matk, int speed, int stam)
        {
            this.hp = hp;
            this.mp = mp;
            this.maxhp = maxhp;
            this.maxmp = maxmp;
            this.str = str;
            this.matk = matk;
            this.def = def;
            this.speed = speed;
            this.stam = stam;

        }
    }
}
