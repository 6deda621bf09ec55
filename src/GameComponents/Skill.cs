/*
 * Turns a skill or spell definition into a signed effect amount and applies it. The constructor
 * reads the two yes/no flags. Each Use overload computes affectPower from the source's stats, Cost
 * and the target's Def, charges Cost to the source's MP (Magic) or HP (Skill), and handles revival
 * through GameInfo.RevivalFraction. It then adds affectPower to each stat flagged in
 * AffectedStats. The Sprite overload can change every stat, while the Player overload changes only
 * HP and MP, applies nothing else when reviving, and rebinds both players' stats afterwards.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace test.GameComponents
{
    public class Skill
    {
        /// <summary>
        /// Divisors that scale Magic and Skill power. They are applied with integer division before
        /// the target's Def is subtracted.
        /// </summary>
        private const int MAGIC_REDUCER = 3;
        private const int SKILL_REDUCER = 10;
        /// <summary>
        /// battleOnly and offensive are true only when the text is "YES" in any letter case. Any
        /// other text gives false, and a null string throws on ToUpper.
        /// </summary>
        public Skill(String name, String type, String desc, String battleOnly, String offensive, 
            int cost, int levelReq, int[] affectedStats)
        {
            Name = name;
            Type = type;
            Desc = desc;
            Cost = cost;
            LevelReq = levelReq;
            AffectedStats = affectedStats;
            if (battleOnly.ToUpper().Equals("YES"))
                BattleOnly = true;
            else
                BattleOnly = false;
            if (offensive.ToUpper().Equals("YES"))
                Offensive = true;
            else
                Offensive = false;
        }
        private String name, type, desc;
        private bool battleOnly, offensive;
        private int cost, levelReq;
        private int[] affectedStats;

        public String Name
        {
            get { return name; }
            set { name = value;}
        }
        public String Type
        {
            get { return type; }
            set { type = value; }
        }

        public String Desc
        {
            get { return desc; }
            set { desc = value; }
        }

        public bool BattleOnly
        {
            get { return battleOnly; }
            set { battleOnly = value; }
        }

        public bool Offensive
        {
            get { return offensive; }
            set { offensive = value; }
        }

        public int Cost
        {
            get { return cost; }
            set { cost = value; }
        }

        public int LevelReq
        {
            get { return levelReq; }
            set { levelReq = value; }
        }

        public int[] AffectedStats
        {
            get { return affectedStats; }
            set { affectedStats = value; }
        }

        /// <summary>
        /// Returns the amount added to each affected stat: negative for offensive effects, zero or
        /// positive otherwise. A Type other than "Magic" or "Skill" leaves affectPower at 0 and
        /// charges no cost.
        /// </summary>
        public int Use(Sprite source, Sprite target)
        {
            int affectPower = 0;

            if (Type.Equals("Magic"))
            {
                if (Offensive)
                {
                    // Example: MATK 30 and Cost 6 give 30*6/3 = 60. Against Def 25 the result is
                    // -35, and any Def of 60 or more clamps to 0, so an attack never heals.
                    affectPower = -1 * (int)MathHelper.Clamp((source.MATK * Cost / MAGIC_REDUCER) - target.Def, 0, Int32.MaxValue);
                }
                else
                {
                    affectPower =  (int)MathHelper.Clamp((source.MATK * Cost / MAGIC_REDUCER), 0, Int32.MaxValue);
                }
            }
            else if (Type.Equals("Skill"))
            {
                if (Offensive)
                {
                    if (Name.Equals("Strength Down") || Name.Equals("Defense Down") || Name.Equals("Speed Down"))
                    {
                        // Stat-down skills ignore Cost and Def. Stam 15 gives (-20*15)/10 = -30,
                        // with the division truncating toward zero.
                        affectPower = -20 * source.Stam / SKILL_REDUCER;
                    }
                    else
                        affectPower = -1 * (int)MathHelper.Clamp(((source.Str + source.Stam) * Cost / SKILL_REDUCER) - target.Def, 0, Int32.MaxValue);
                }
                else
                {
                    if (Name.Equals("HPtoMP"))
                    {
                        // HPtoMP moves exactly Cost, which is the same amount taken from the
                        // source's HP below.
                        affectPower = Cost;
                    }
                    else if (Name.Equals("Strength Up") || Name.Equals("Defense Up") || Name.Equals("Speed Up"))
                    {
                        // Mirror of the stat-down case: Stam 15 gives +30.
                        affectPower = 20 * source.Stam / SKILL_REDUCER;
                    }
                    else
                        affectPower = (int)MathHelper.Clamp(((source.Str + source.Stam) * Cost / SKILL_REDUCER), 0, Int32.MaxValue);
                }

            }

            // Remove Cost from whichever pool skill uses
            if(Type.Equals("Magic"))
            {
                source.MP -= Cost;
            }
            else if (Type.Equals("Skill"))
            {
                source.HP -= Cost;
            }

            // A zero fraction marks a non-revival skill. Revival only affects a downed target
            // other than the caster, setting HP to a fraction of the party member's MaxHP looked
            // up by SpriteName; MaxHP 200 with 0.5 gives 100.
            double percentRevived = GameInformation.GameInfo.RevivalFraction(Name);
            if (percentRevived != 0)
            {
                if (target.HP <= 0 && !target.Equals(source))
                    target.HP = (int)(GameInformation.GameInfo.party[target.SpriteName].MaxHP * percentRevived);
            }


            // Cleared on every use and set again only when HP is among the affected stats, so a
            // damage number is flagged only for HP changes.
            target.NextDamageShow = false;
            // AffectedStats is indexed by StatType values: a non-zero entry marks that stat, and
            // every marked stat receives the same affectPower. Unlike the Player overload, this
            // also runs after a revival, so a revived target gets affectPower too.
            for (int i = 0; i < AffectedStats.Length; ++i)
            {
                if (AffectedStats[i] != 0)
                {
                    if ((int)StatType.hp == i) { 
                        target.HP += affectPower;
                        target.NextDamageShow = true;
                    }
                    if ((int)StatType.mp == i)
                        target.MP += affectPower;

                    if ((int)StatType.str == i) {
                        target.Str += affectPower;
                    }

                    if ((int)StatType.def == i)
                    {
                        target.Def += affectPower;
                    }
                    if ((int)StatType.matk == i)
                        target.MATK += affectPower;
                    if ((int)StatType.speed == i)
                        target.BattleSpeed += affectPower;
                    if ((int)StatType.stam == i)
                        target.Stam += affectPower;
                }
            }
            return affectPower;
            
        }

        /// <summary>
        /// The stat-up, stat-down and HPtoMP special cases are absent here, so every Skill uses the
        /// (Str+Stam)*Cost/10 formula.
        /// </summary>
        public int Use(GameInformation.Player source, GameInformation.Player target)
        {
            int affectPower = 0;

            if (Type.Equals("Magic"))
            {
                if (Offensive)
                {
                    affectPower = -1 * (int)MathHelper.Clamp((source.MATK * Cost / MAGIC_REDUCER) - target.Def, 0, Int32.MaxValue);
                }
                else
                {
                    affectPower = (int)MathHelper.Clamp((source.MATK * Cost / MAGIC_REDUCER), 0, Int32.MaxValue);
                }
            }
            else if (Type.Equals("Skill"))
            {
                if (Offensive)
                {
                    // Example: Str 20, Stam 10 and Cost 5 give 30*5/10 = 15. Against Def 4 the
                    // result is -11.
                    affectPower = -1 * (int)MathHelper.Clamp(((source.Str + source.Stam) * Cost / SKILL_REDUCER) - target.Def, 0, Int32.MaxValue);
                }
                else
                {
                    affectPower = (int)MathHelper.Clamp(((source.Str + source.Stam) * Cost / SKILL_REDUCER), 0, Int32.MaxValue);
                }
 
            }

            // Remove Cost from whichever pool skill uses
            if (Type.Equals("Magic"))
            {
                source.MP -= Cost;
            }
            else if (Type.Equals("Skill"))
            {
                source.HP -= Cost;
            }

            double percentRevived = GameInformation.GameInfo.RevivalFraction(Name);
            if (percentRevived != 0)
            {
                if (target.HP <= 0 && !target.Equals(source))
                    target.HP = (int)(GameInformation.GameInfo.party[target.Name].MaxHP * percentRevived);
            }
            else
            {
                // Outside revival, effects land only on a target with HP above 0, and only the HP
                // and MP entries of AffectedStats are applied.
                if (target.HP > 0)
                {
                    for (int i = 0; i < AffectedStats.Length; ++i)
                    {
                        if (AffectedStats[i] != 0)
                        {
                            if ((int)StatType.hp == i)
                            {
                                target.HP += affectPower;
                            }
                            if ((int)StatType.mp == i)
                                target.MP += affectPower;
                        }
                    }
                }
            }
            // Both players are rebound after the changes, including the source whose MP or HP paid
            // the Cost.
            source.BindStats();
            target.BindStats();
            return affectPower;
        }
    }
}
