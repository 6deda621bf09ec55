/*
 * Item fields named and ordered like the parameters of Item's constructor.
 */
namespace XMLContentShared
{
    public class ItemData
    {
        public string ItemName;
        public string ItemDesc;
        public string ItemType;
        public string EquipType;
        public int[] ItemStats;
        public int ItemCost;
    }
}
