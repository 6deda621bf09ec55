/*
 * Holds one enemy's stats along with its drop and attack tables, which are parsed from
 * colon-separated "name|number" strings, and rolls against those tables at random. Both
 * constructors build the attack dictionary from the attack list, and the copying constructor
 * starts the new monster at full HP and MP. Each roll method draws a value from 0 to 100 into a
 * shared field and takes the first entry, in list order, whose number is at least that value. The
 * exp and gold rewards are recomputed from level and stats on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace test.GameComponents
{
    public class Monster
    {
        Random rand;
        private string monsterName;
        private string battleMap;
        bool animated;
        private List<string> dropList;
        private List<string> attackList;
        private Dictionary<string, int> attackDataDict;

        private int hp;
        private int mp;
        private int level;

        private int maxHP;
        private int maxMP;
        private int str;
        private int def;
        private int matk;
        private int speed;
        private int stam;
        /// <summary>
        /// Holds the most recent roll; every call to returnDrop, returnAttackTuple or returnAttack
        /// overwrites it.
        /// </summary>
        private int randNum = 0;

        /// <summary>
        /// Only animated == 1 gives true; any other value gives false. Both data strings must be
        /// ':'-separated "name|number" entries, because LoadAttackDict and the roll methods parse
        /// every entry.
        /// </summary>
        public Monster(string monsterName, int animated, string battleMap, string dropDataString, string attackDataString, int level, int maxHP, int maxMP, 
            int str, int def, int matk, int speed, int stam)
        {
            rand = new Random();
            this.hp = maxHP;
            this.mp = maxMP;
            this.monsterName = monsterName;
            this.battleMap = battleMap;
            this.level = level;
            this.maxHP = maxHP;
            this.maxMP = maxMP;
            this.str = str;
            this.def = def;
            this.matk = matk;
            this.speed = speed;
            this.stam = stam;
            if (animated == 1)
                this.animated = true;
            else
                this.animated = false;

            // Underscores become spaces before splitting, so "Fire_Ball|40:Bite|100" yields the
            // entries "Fire Ball|40" and "Bite|100".
            dropList = dropDataString.Replace('_', ' ').Split(':').ToList();
            attackList = attackDataString.Replace('_', ' ').Split(':').ToList();
            attackDataDict = new Dictionary<string, int>();
            LoadAttackDict();
        }

        /// <summary>
        /// HP and MP are reset to the source's maxima rather than copied, so cloning a wounded
        /// monster produces a fresh one.
        /// </summary>
        public Monster(Monster monster)
        {
            rand = new Random();
            this.hp = monster.maxHP;
            this.mp = monster.maxMP;
            monsterName = monster.monsterName;
            battleMap = monster.battleMap;
            level = monster.level;
            maxHP = monster.maxHP;
            maxMP = monster.maxMP;
            str = monster.str;
            def = monster.def;
            matk = monster.matk;
            speed = monster.speed;
            stam = monster.stam;
            if (monster.Animated)
                animated = true;
            else
                animated = false;

            // These assign the source's list objects, so the clone and the source share one drop
            // list and one attack list; a change through either is seen by both.
            dropList = monster.DropList;
            attackList = monster.AttackList;
            // The dictionary is rebuilt rather than shared, so each monster has its own
            // name-to-number lookup.
            attackDataDict = new Dictionary<string, int>();
            LoadAttackDict();
        }

        /// <summary>
        /// Maps each trimmed attack name to its trimmed number. Dictionary.Add throws on a repeated
        /// name, int.Parse throws on a non-numeric number, and an entry without '|' throws
        /// IndexOutOfRangeException.
        /// </summary>
        private void LoadAttackDict(){
            foreach (string attackData in attackList){
                attackDataDict.Add(attackData.Split('|')[0].Trim(), int.Parse(attackData.Split('|')[1].Trim()));
            }
        }

        public string returnDrop(){
            // Next(101) returns 0 through 100 inclusive.
            randNum = rand.Next(101);
            int idx = rand.Next(dropList.Count - 1);
            string drop = "None";

            foreach (string dropData in dropList)
            {
                // Entries are tested in list order, and the first whose number is at least the
                // roll wins. With "Potion|30:Ether|60", a roll of 45 gives "Ether" and a roll of
                // 70 falls through to "None".
                if (randNum <= int.Parse(dropData.Split('|')[1].Trim()))
                {
                    drop = dropData.Split('|')[0].Trim();
                    break;
                }
            }
            return drop;
        }

        /// <summary>
        /// The returned int is the same number used as the roll threshold. With "Bite|60:Claw|100",
        /// a roll of 75 skips Bite and returns ("Claw", 100).
        /// </summary>
        public Tuple<string, int> returnAttackTuple(){
            randNum = rand.Next(101);
            int idx = rand.Next(attackList.Count - 1);

            // The fallback is the last entry, used when no threshold reaches the roll.
            string attack = attackList.Last().Split('|')[0].Trim();
            string attackCost = attackList.Last().Split('|')[1].Trim();

            foreach (string attackData in attackList){
                if (randNum <= int.Parse(attackData.Split('|')[1].Trim())){
                    attack = attackData.Split('|')[0].Trim();

                    attackCost = attackData.Split('|')[1].Trim();
                    break;
                }
            }
            // int.Parse throws here if the chosen entry's number is not numeric.
            return new Tuple<string,int>(attack, int.Parse(attackCost));
        }

        /// <summary>
        /// Returns the whole matching "name|number" entry rather than just the name, with newlines
        /// removed and outer whitespace trimmed.
        /// </summary>
        public string returnAttack()
        {
            randNum = rand.Next(101);
            int idx = rand.Next(attackList.Count - 1);

            // The fallback is the untrimmed last entry, so it can still carry whitespace or
            // newlines that a matched entry would lose.
            string attack = attackList.Last();

            foreach (string attackData in attackList)
            {
                if (randNum <= int.Parse(attackData.Split('|')[1].Trim()))
                {
                    attack = attackData.Replace("\n","").Trim();
                    break;
                }
            }
            return attack;
        }

        public string MonsterName
        {
            get { return monsterName; }
            set { this.monsterName = value; }
        }

        public bool Animated
        {
            get { return animated; }
            set { this.animated = value; }
        }

        public string BattleMap
        {
            get { return battleMap; }
            set { this.battleMap = value; }
        }

        public int MaxHP
        {
            get { return maxHP; }
            set { this.maxHP = value; }
        }

        public int MaxMP
        {
            get { return maxMP; }
            set { this.maxMP = value; }
        }

        public int HP
        {
            get { return hp; }
            set { this.hp = value; }
        }

        public int MP
        {
            get { return mp; }
            set { this.mp = value; }
        }

        public int Level
        {
            get { return level; }
            set { this.level = value; }
        }

        public int Str
        {
            get { return str; }
            set { this.str = value; }
        }

        public int Def
        {
            get { return def; }
            set { this.def = value; }
        }

        public int MATK
        {
            get { return matk; }
            set { this.matk = value; }
        }

        public int Speed
        {
            get { return speed; }
            set { this.speed = value; }
        }

        public int Stam
        {
            get { return stam; }
            set { this.stam = value; }
        }

        public int RewardedExp
        {
            // For example, level 3 with str 10 gives 30 exp.
            get { return level*str; }
        }
        public int RewardedGold
        {
            // For example, level 3 with str 10, matk 5 and def 8 gives 3 * 23 = 69 gold.
            get { return level*(str + matk + def); }
        }

        public List<string> AttackList
        {
            get { return attackList; }
            set { this.attackList = value; }
        }

        public List<string> DropList
        {
            get { return dropList; }
            set { this.dropList = value; }
        }

        public Dictionary<string,int> AttackDataDict
        {
            get { return attackDataDict; }
            set { this.attackDataDict = value; }
        }
    }
}
