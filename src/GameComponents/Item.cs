using test.GameInformation;

namespace test.GameComponents
{
    /// <summary>
    /// An item of the bag or a piece of equipment. One object stands for every unit of its kind:
    /// ItemAmount is how many the party holds. ItemStats are in StatType order; a usable item adds
    /// them to its target, and equipment adds them to its wearer's stats while equipped.
    /// </summary>
    public class Item
    {
        private string itemName, itemDesc, itemType, equipType;
        private int[] itemStats;
        private int itemCost;
        private int itemAmount;

        public Item(string itemName, string itemDesc, string itemType, string equipType, int[] itemStats, int itemCost)
        {
            this.itemName = itemName;
            this.itemDesc = itemDesc;
            this.itemType = itemType;
            this.equipType = equipType;
            this.itemStats = itemStats;
            this.itemCost = itemCost;
            itemAmount = 0;
        }

        public string ItemName
        {
            get { return itemName; }
        }

        public string ItemDesc
        {
            get { return itemDesc; }
        }

        /// <summary>
        /// "Usable", "MenuUsable", "BattleUsable", or the equipment class that a character's
        /// WeaponType, ArmorType or AccessoryType must match.
        /// </summary>
        public string ItemType
        {
            get { return itemType; }
        }

        /// <summary>
        /// The slot the item is worn in: "Weapon", "Armor" or "Accessory"; anything else for items
        /// that are not equipment.
        /// </summary>
        public string EquipType
        {
            get { return equipType; }
        }

        public int[] ItemStats
        {
            get { return itemStats; }
        }

        public int ItemCost
        {
            get { return itemCost; }
        }

        public int ItemAmount
        {
            get { return itemAmount; }
            set { itemAmount = value; }
        }

        /// <summary>
        /// Battle use, as Skill.Use does on a sprite: a revival item sets a downed target's HP to
        /// its share of the party member's MaxHP, then every stat is changed, even on a downed
        /// target. The caller clamps the stats afterwards.
        /// </summary>
        public void Use(Sprite target)
        {
            double percentRevived = GameInfo.RevivalFraction(ItemName);
            if (percentRevived != 0 && target.HP <= 0)
                target.HP = (int)(GameInfo.party[target.SpriteName].MaxHP * percentRevived);

            target.HP += itemStats[(int)StatType.hp];
            target.MP += itemStats[(int)StatType.mp];
            target.Str += itemStats[(int)StatType.str];
            target.Def += itemStats[(int)StatType.def];
            target.MATK += itemStats[(int)StatType.matk];
            target.BattleSpeed += itemStats[(int)StatType.speed];
            target.Stam += itemStats[(int)StatType.stam];
        }

        /// <summary>
        /// Menu use, as Skill.Use does on a party member: a revival item only brings back a downed
        /// target, at its share of MaxHP; any other item changes HP and MP of a living target.
        /// </summary>
        public void Use(Player target)
        {
            double percentRevived = GameInfo.RevivalFraction(ItemName);
            if (percentRevived != 0)
            {
                if (target.HP <= 0)
                    target.HP = (int)(target.MaxHP * percentRevived);
            }
            else if (target.HP > 0)
            {
                target.HP += itemStats[(int)StatType.hp];
                target.MP += itemStats[(int)StatType.mp];
            }
            target.BindStats();
        }

        /// <summary>
        /// Puts the item in the player's slot; the player's stats follow from EquipDict. The bag is
        /// left to the caller.
        /// </summary>
        public void Equip(Player player, string slot)
        {
            player.EquipDict[slot] = ItemName;
            player.BindStats();
        }
    }
}
