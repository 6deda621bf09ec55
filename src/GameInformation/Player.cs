using System.Collections.Generic;
using Microsoft.Xna.Framework;
using test.GameComponents;
using test.GameScreens;

namespace test.GameInformation
{
    /// <summary>
    /// One of the five playable characters. The stats come from the character's row in statTable
    /// at the current level plus whatever is equipped; HP, MP and experience are the only values
    /// kept apart from them.
    /// </summary>
    public class Player
    {
        #region Fields

        /// <summary>
        /// Stands for a free equipment slot in EquipDict and in save files.
        /// </summary>
        private const string EMPTY = "<Empty>";

        /// <summary>
        /// Level 1 stats, then the gain per level, both in StatType order from maxhp to stam.
        /// </summary>
        private static readonly Dictionary<string, int[][]> statTable = new Dictionary<string, int[][]>
        {
            //                                  MaxHP MaxMP Str Def MATK Speed Stam
            { "Alan",    new int[][] { new int[] { 120, 20, 14, 10,  8, 10, 12 }, new int[] { 14, 3, 3, 2, 1, 2, 2 } } },
            { "Jas",     new int[][] { new int[] { 140, 10, 16, 12,  4,  7, 14 }, new int[] { 17, 1, 4, 3, 1, 1, 3 } } },
            { "Rondeau", new int[][] { new int[] {  80, 45,  6,  7, 16,  9,  7 }, new int[] {  9, 6, 1, 1, 4, 2, 1 } } },
            { "Kyri",    new int[][] { new int[] {  90, 40,  7,  8, 13, 10,  8 }, new int[] { 10, 5, 1, 2, 3, 2, 1 } } },
            { "Lin",     new int[][] { new int[] { 100, 20, 12,  8,  8, 16, 10 }, new int[] { 11, 2, 3, 2, 2, 4, 2 } } }
        };

        /// <summary>
        /// Weapon, armor and accessory classes (matched against Item.ItemType), then the default
        /// weapon, armor and accessory (item names in Items.xml, or "&lt;Empty&gt;").
        /// </summary>
        private static readonly Dictionary<string, string[]> equipTable = new Dictionary<string, string[]>
        {
            { "Alan",    new string[] { "Sword",  "Heavy Armor", "Accessory", "Bronze Sword", "Leather Mail", EMPTY } },
            { "Jas",     new string[] { "Axe",    "Heavy Armor", "Accessory", "Hand Axe",     "Leather Mail", EMPTY } },
            { "Rondeau", new string[] { "Staff",  "Robe",        "Accessory", "Oak Staff",    "Cloth Robe",   EMPTY } },
            { "Kyri",    new string[] { "Rod",    "Robe",        "Accessory", "Wooden Rod",   "Cloth Robe",   EMPTY } },
            { "Lin",     new string[] { "Dagger", "Light Armor", "Accessory", "Iron Dagger",  "Leather Vest", EMPTY } }
        };

        /// <summary>
        /// The names (keys of GamePlayScreen.skillDict) of the skills and spells each character
        /// has; the level each one is learned at is the skill's LevelReq.
        /// </summary>
        private static readonly Dictionary<string, string[]> skillTable = new Dictionary<string, string[]>
        {
            { "Alan",    new string[] { "Cure", "Power Strike", "Strength Up", "Cross Slash" } },
            { "Jas",     new string[] { "Bash", "Defense Up", "Strength Down", "Whirlwind" } },
            { "Rondeau", new string[] { "Fire", "Ice", "HPtoMP", "Thunder" } },
            { "Kyri",    new string[] { "Heal", "Revive", "Defense Down", "Full Revive" } },
            { "Lin",     new string[] { "Quick Strike", "Speed Up", "Speed Down" } }
        };

        private string name;
        private int hp, mp;
        private int level;
        private int experience;
        private Dictionary<string, string> equipDict;
        private List<Skill> skillList;

        #endregion

        #region Initialization

        /// <summary>
        /// A level 1 character with nothing equipped, no skills loaded and full HP and MP.
        /// </summary>
        public Player(string name)
        {
            this.name = name;
            level = 1;
            experience = 0;
            equipDict = new Dictionary<string, string>();
            equipDict.Add("Weapon", EMPTY);
            equipDict.Add("Armor", EMPTY);
            equipDict.Add("Accessory", EMPTY);
            skillList = new List<Skill>();
            hp = MaxHP;
            mp = MaxMP;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The character's own name, also its key in the party dictionaries; the hero stays
        /// "Alan" here whatever name the player chose.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        public int HP
        {
            get { return hp; }
            set { hp = value; }
        }

        public int MP
        {
            get { return mp; }
            set { mp = value; }
        }

        public int MaxHP
        {
            get { return Stat(StatType.maxhp); }
        }

        public int MaxMP
        {
            get { return Stat(StatType.maxmp); }
        }

        public int Str
        {
            get { return Stat(StatType.str); }
        }

        public int Def
        {
            get { return Stat(StatType.def); }
        }

        public int MATK
        {
            get { return Stat(StatType.matk); }
        }

        public int Speed
        {
            get { return Stat(StatType.speed); }
        }

        public int Stam
        {
            get { return Stat(StatType.stam); }
        }

        public int Level
        {
            get { return level; }
        }

        /// <summary>
        /// Total experience earned. The level follows it only through CheckLevelUp.
        /// </summary>
        public int Experience
        {
            get { return experience; }
            set { experience = value; }
        }

        /// <summary>
        /// "Weapon", "Armor" and "Accessory" to the name of the equipped item, or "&lt;Empty&gt;".
        /// </summary>
        public Dictionary<string, string> EquipDict
        {
            get { return equipDict; }
        }

        public string WeaponType
        {
            get { return equipTable[name][0]; }
        }

        public string ArmorType
        {
            get { return equipTable[name][1]; }
        }

        public string AccessoryType
        {
            get { return equipTable[name][2]; }
        }

        /// <summary>
        /// Every skill and spell of the character, learned or not (see SkillActivated).
        /// </summary>
        public List<Skill> SkillList
        {
            get { return skillList; }
        }

        public bool ActivatedMagicExists
        {
            get { return skillList.Exists(s => SkillActivated(s) && s.Type.Equals("Magic")); }
        }

        public bool ActivatedSkillExists
        {
            get { return skillList.Exists(s => SkillActivated(s) && s.Type.Equals("Skill")); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The character's base stat at its level plus the bonus of each equipped item. Equipment
        /// counts from maxhp to stam; its hp and mp entries are not used.
        /// </summary>
        private int Stat(StatType stat)
        {
            int i = (int)stat - (int)StatType.maxhp;
            int value = statTable[name][0][i] + statTable[name][1][i] * (level - 1);
            foreach (string itemName in equipDict.Values)
            {
                if (itemName != EMPTY)
                    value += GamePlayScreen.itemDict[itemName].ItemStats[(int)stat];
            }
            return value;
        }

        /// <summary>
        /// Total experience needed to reach the given level: 50 for level 2, 150 for 3, 300 for 4.
        /// </summary>
        private static int ExpForLevel(int level)
        {
            return 25 * level * (level - 1);
        }

        /// <summary>
        /// The item names in the character's default equipment go into the slots, and HP and MP
        /// are filled to the new maximums.
        /// </summary>
        public void SetDefaultEquip()
        {
            equipDict["Weapon"] = equipTable[name][3];
            equipDict["Armor"] = equipTable[name][4];
            equipDict["Accessory"] = equipTable[name][5];
            hp = MaxHP;
            mp = MaxMP;
        }

        /// <summary>
        /// True when the item class fits one of the character's three slots.
        /// </summary>
        public bool equipMatch(string itemType)
        {
            return itemType.Equals(WeaponType) || itemType.Equals(ArmorType) || itemType.Equals(AccessoryType);
        }

        /// <summary>
        /// Fills SkillList from GamePlayScreen.skillDict with the character's skills.
        /// </summary>
        public void LoadSkills()
        {
            skillList.Clear();
            foreach (string skillName in skillTable[name])
                skillList.Add(GamePlayScreen.skillDict[skillName]);
        }

        /// <summary>
        /// A skill is usable once the character has reached its LevelReq.
        /// </summary>
        public bool SkillActivated(Skill skill)
        {
            return level >= skill.LevelReq;
        }

        public void AddExp(int amount)
        {
            experience += amount;
        }

        /// <summary>
        /// Gains at most one level. Returns an empty list when the experience is short of the next
        /// level; otherwise "Level n", followed by the names of the skills learned at level n.
        /// HP and MP are refilled on a level-up.
        /// </summary>
        public List<string> CheckLevelUp()
        {
            List<string> result = new List<string>();
            if (experience >= ExpForLevel(level + 1))
            {
                level++;
                hp = MaxHP;
                mp = MaxMP;
                result.Add("Level " + level);
                foreach (Skill skill in skillList)
                {
                    if (skill.LevelReq == level)
                        result.Add(skill.Name);
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps HP and MP inside 0 to their maximums.
        /// </summary>
        public void BindStats()
        {
            hp = (int)MathHelper.Clamp(hp, 0, MaxHP);
            mp = (int)MathHelper.Clamp(mp, 0, MaxMP);
        }

        /// <summary>
        /// Name, level, HP and MP on four lines; the first line is the party key.
        /// </summary>
        public string returnBriefStatus()
        {
            return name + "\nLevel: " + level + "\nHP: " + hp + "/" + MaxHP + "\nMP: " + mp + "/" + MaxMP;
        }

        /// <summary>
        /// Name, HP and MP on three lines, for the battle screen's status boxes.
        /// </summary>
        public string returnBattleStatus()
        {
            return name + "\nHP: " + hp + "/" + MaxHP + "\nMP: " + mp + "/" + MaxMP;
        }

        /// <summary>
        /// Everything the status screen shows: name, level, experience, stats and equipment.
        /// </summary>
        public string returnAllStatus()
        {
            return name + "\nLevel: " + level +
                "\nExp: " + experience + "  (Next: " + (ExpForLevel(level + 1) - experience) + ")" +
                "\nHP: " + hp + "/" + MaxHP + "\nMP: " + mp + "/" + MaxMP +
                "\nStr: " + Str + "\nDef: " + Def + "\nMATK: " + MATK + "\nSpeed: " + Speed + "\nStam: " + Stam +
                "\n\nWeapon: " + equipDict["Weapon"] + "\nArmor: " + equipDict["Armor"] + "\nAccessory: " + equipDict["Accessory"];
        }

        /// <summary>
        /// The stats equipment changes, one per line in StatType order from maxhp to stam, so the
        /// equip screen's per-stat changes (which start two lines higher, at hp) line up with them.
        /// </summary>
        public string returnEquipStatus()
        {
            return "MaxHP: " + MaxHP + "\nMaxMP: " + MaxMP + "\nStr: " + Str + "\nDef: " + Def +
                "\nMATK: " + MATK + "\nSpeed: " + Speed + "\nStam: " + Stam;
        }

        /// <summary>
        /// Per stat, in StatType order, how the stat would change if an item with these stats
        /// replaced the one in the slot; hp and mp stay 0, as equipment does not change them.
        /// </summary>
        public int[] returnStatusChange(int[] itemStats, string slot)
        {
            int[] change = new int[itemStats.Length];
            for (int i = (int)StatType.maxhp; i < itemStats.Length; i++)
            {
                change[i] = itemStats[i];
                if (equipDict[slot] != EMPTY)
                    change[i] -= GamePlayScreen.itemDict[equipDict[slot]].ItemStats[i];
            }
            return change;
        }

        #endregion
    }
}
