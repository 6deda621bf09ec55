/*
 * Drives the running game's G menu with key presses and checks the party and bag state that each
 * page leaves behind. Each test hands an iterator to GameDriver.Run. The iterator opens the menu
 * through OpenMenu, presses keys, and waits through On or the driver between steps. It then
 * asserts on the static menu state in GameMenuScreen and GamePlayScreen. Every helper forwards
 * each value the driver yields, so a whole scenario stays one flat sequence of steps. Within one
 * opening of the menu, the main page keeps its cursor between visits, so later key counts start
 * from the entry last chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using test.GameComponents;
using test.GameInformation;
using test.GameScreens;
using Xunit;

namespace test.Tests
{
    /// <summary>
    /// The game menu (G on the map): items, magic and skills, equipment, status, switching the
    /// party, and backing out.
    /// </summary>
    public class MenuTests
    {
        /// <summary>
        /// Waits for the menu page and its fade to settle.
        /// </summary>
        static IEnumerable<int> On(GameDriver d, GameMenuScreen.MenuType page)
        {
            // Requires both the page match and both fade flags to be clear, so the next key press
            // is only sent once the page has finished fading in or out.
            return d.Wait(() => GameMenuScreen.menuStatus == page &&
                !GameMenuScreen.screenFader.IsFadeOut && !GameMenuScreen.screenFader.IsFadeIn);
        }

        /// <summary>
        /// Each press runs to completion before the next one starts; a count of zero or less
        /// presses nothing.
        /// </summary>
        static IEnumerable<int> Repeat(GameDriver d, Keys key, int times)
        {
            for (int i = 0; i < times; i++)
                foreach (int w in d.Press(key)) yield return w;
        }

        /// <summary>
        /// A new game with these members moved from the inactive ones into the party, then G.
        /// </summary>
        static IEnumerable<int> OpenMenu(GameDriver d, params string[] members)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            GameInfo info = d.Game1.gameInfo;
            foreach (string name in members)
            {
                // Party and Inactive are dictionaries, so a name missing from Inactive throws on
                // the lookup, and a name already in the party throws on Add.
                info.Party.Add(name, info.Inactive[name]);
                info.Inactive.Remove(name);
            }
            foreach (int w in d.Press(Keys.G)) yield return w;
            // Waits for itemScreen, the component that G opens as the menu, before any caller
            // presses a key on it.
            foreach (int w in d.Wait(() => d.Game1.itemScreen.Enabled)) yield return w;
        }

        /// <summary>
        /// True when the equip screen's preview shows a green (+n) on this stat's row.
        /// </summary>
        static bool Gain(GameDriver d, StatType stat)
        {
            // The line spacing makes the probe follow the preview's text rows, and the stat's enum
            // value picks the row, counting from value 2 at y 250; with a spacing of 20, a stat of
            // value 4 is read from y 290 to 310, x 250 to 310.
            int line = d.Game1.Content.Load<SpriteFont>(@"Fonts\dialogueFont").LineSpacing;
            Rectangle row = new Rectangle(250, 250 + ((int)stat - 2) * line, 60, line);
            Color[] pixels = new Color[row.Width * row.Height];
            d.Game1.GraphicsDevice.GetBackBufferData(row, pixels, 0, pixels.Length);
            // A pixel counts only when green is above 180 and beats red and blue by more than 50
            // each, so white text, with all channels high, never matches.
            return pixels.Any(c => c.G > 180 && c.G > c.R + 50 && c.G > c.B + 50);
        }

        /// <summary>
        /// Reads the count from itemDict, which still holds items whose count has dropped to zero,
        /// as Caps in the shop tests shows with the sold-out Potion.
        /// </summary>
        static int Amount(string item)
        {
            return GamePlayScreen.itemDict[item].ItemAmount;
        }

        [Fact]
        public void TheMenuUsesAPotionCastsCureShowsStatusAndGoesBackToTheMap()
        {
            GameDriver.Run(d => MenuJob(d));
        }

        static IEnumerable<int> MenuJob(GameDriver d)
        {
            var K = Keys.Enter;
            var G = Keys.G;
            foreach (int w in OpenMenu(d)) yield return w;
            Player alan = d.Game1.gameInfo.Party["Alan"];
            // Alan starts at 60 so the heal shows: the potion takes him to 110, and the Cure step
            // after it builds on that 110, not on 60.
            alan.HP = 60;

            // Item, Potion, Alan: 50 HP back, one potion fewer.
            foreach (int w in d.Press(K)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Item)) yield return w;
            // Enter on the first item, Potion, opens the character page, and the next Enter picks
            // the first member, Alan.
            foreach (int w in d.Press(K)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Character)) yield return w;
            foreach (int w in d.Press(K)) yield return w;
            Assert.Equal(110, alan.HP);
            Assert.Equal(2, Amount("Potion"));

            // Magic, Alan, Cure, Alan: 4 MP paid, 8 * 4 / 3 = 10 HP back.
            foreach (int w in d.Press(G)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Item)) yield return w;
            // G steps back one page at a time, Character to Item and then Item to Main, each step
            // waited for.
            foreach (int w in d.Press(G)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Main)) yield return w;
            // From Main, Down selects Magic; the first Enter opens the character page, and the
            // second picks Alan, whose spells are then listed.
            foreach (int w in d.Press(Keys.Down, K, K)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Magic)) yield return w;
            // Each spell entry joins its name, cost and usability with ^.
            Assert.Equal(new[] { "Cure^4 MP^Usable" }, GameMenuScreen.magicMenuScreen.MenuItems);
            foreach (int w in d.Press(K)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Character)) yield return w;
            foreach (int w in d.Press(K)) yield return w;
            Assert.Equal(16, alan.MP);
            Assert.Equal(120, alan.HP);

            // Back out to the main page, Status of Alan, and back out to the map.
            foreach (int w in d.Press(G)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Magic)) yield return w;
            foreach (int w in d.Press(G)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Character)) yield return w;
            foreach (int w in d.Press(G)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Main)) yield return w;
            // The main cursor is still on Magic, entry 1, so three Downs reach entry 4, Status,
            // which the two Enters open for Alan through the character page.
            foreach (int w in Repeat(d, Keys.Down, 3)) yield return w;
            foreach (int w in d.Press(K, K)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Status)) yield return w;
            foreach (int w in d.Press(G)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Character)) yield return w;
            foreach (int w in d.Press(G)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Main)) yield return w;
            // The menu stays enabled through all the backing out; only G on the main page hands
            // control back to gamePlayScreen.
            Assert.True(d.Game1.itemScreen.Enabled);
            foreach (int w in d.Press(G)) yield return w;
            foreach (int w in d.Wait(() => d.Game1.gamePlayScreen.Enabled)) yield return w;
            Assert.False(d.Game1.itemScreen.Enabled);
        }

        [Fact]
        public void RevivalWorksOnlyOnTheDownedAndOtherItemsBuzz()
        {
            GameDriver.Run(d => ItemRules(d));
        }

        static IEnumerable<int> ItemRules(GameDriver d)
        {
            var K = Keys.Enter;
            foreach (int w in OpenMenu(d, "Jas")) yield return w;
            Player alan = d.Game1.gameInfo.Party["Alan"], jas = d.Game1.gameInfo.Party["Jas"];
            // Jas starts at 0 HP so that both the Life Seed and the potion can be tried on a
            // downed member.
            jas.HP = 0;
            foreach (int w in d.Press(K)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Item)) yield return w;

            // A battle item (Strength Boost, fourth in the two columns) buzzes in the menu.
            foreach (int w in d.Press(Keys.Right, Keys.Down, K)) yield return w;
            // No page change is expected, so a fixed 10 is yielded instead of waiting on a
            // condition; the asserts then confirm the page stayed Item and nothing was spent.
            yield return 10;
            Assert.Equal(GameMenuScreen.MenuType.Item, GameMenuScreen.menuStatus);
            Assert.Equal(1, Amount("Strength Boost"));

            // A Life Seed on living Alan buzzes; on downed Jas it brings back a tenth of his HP.
            foreach (int w in d.Press(Keys.Up, K)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Character)) yield return w;
            // Alan is alive, so Enter on him changes nothing: his HP stays at 120 and the seed
            // count stays at 2.
            foreach (int w in d.Press(K)) yield return w;
            Assert.Equal(120, alan.HP);
            Assert.Equal(2, Amount("Life Seed"));
            // Down moves to Jas, and the heal uses integer division, so a MaxHP of 95 would give
            // 9.
            foreach (int w in d.Press(Keys.Down, K)) yield return w;
            Assert.Equal(jas.MaxHP / 10, jas.HP);
            Assert.Equal(1, Amount("Life Seed"));

            // A potion on downed Jas buzzes.
            jas.HP = 0;
            // Jas is downed again because the seed has just revived him, and G then returns to the
            // item list.
            foreach (int w in d.Press(Keys.G)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Item)) yield return w;
            // Left returns to the first column on its top row, which holds Potion.
            foreach (int w in d.Press(Keys.Left, K)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Character)) yield return w;
            // The character page still has Jas selected from the seed step; each entry's first
            // line is the member's name, so this confirms the target before Enter.
            Assert.Equal("Jas", GameMenuScreen.characterMenuScreen.MenuItems[GameMenuScreen.characterMenuScreen.Menu.SelectedIndex].Split('\n')[0]);
            foreach (int w in d.Press(K)) yield return w;
            Assert.Equal(0, jas.HP);
            // A count of 3 shows that no potion was spent anywhere in this test.
            Assert.Equal(3, Amount("Potion"));
        }

        [Fact]
        public void MagicAndSkillsPayTheirCostAndActOnTheirTarget()
        {
            GameDriver.Run(d => MagicRules(d));
        }

        static IEnumerable<int> MagicRules(GameDriver d)
        {
            var K = Keys.Enter;
            var G = Keys.G;
            var Down = Keys.Down;
            foreach (int w in OpenMenu(d, "Rondeau", "Kyri")) yield return w;
            Player alan = d.Game1.gameInfo.Party["Alan"], rondeau = d.Game1.gameInfo.Party["Rondeau"], kyri = d.Game1.gameInfo.Party["Kyri"];
            // Rondeau's experience and level are updated before the menu is read, so his skill
            // list below reflects that level.
            rondeau.Experience = 50;
            rondeau.CheckLevelUp();
            // Kyri's MP is fixed at 20 so the 8 MP cost gives exactly 12, and Alan at 0 HP is the
            // downed target.
            alan.HP = 0;
            kyri.MP = 20;

            // Kyri's Revive: refused on living Rondeau; on downed Alan, a quarter of his HP for 8 MP.
            foreach (int w in d.Press(Down, K, Down, Down, K)) yield return w;
            // The presses above open Magic's character page, then two Downs reach Kyri, third in
            // the order Alan, Rondeau, Kyri.
            foreach (int w in On(d, GameMenuScreen.MenuType.Magic)) yield return w;
            Assert.Equal(new[] { "Heal^5 MP^Usable", "Revive^8 MP^Usable" }, GameMenuScreen.magicMenuScreen.MenuItems);
            foreach (int w in d.Press(Down, K)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Character)) yield return w;
            // Down picks Rondeau, who is alive, so the cast is refused; Kyri's MP and Rondeau's
            // full HP are unchanged.
            foreach (int w in d.Press(Down, K)) yield return w;
            Assert.Equal(20, kyri.MP);
            Assert.Equal(rondeau.MaxHP, rondeau.HP);
            // Up returns to Alan at 0 HP: Kyri goes from 20 to 12 MP, and Alan gets MaxHP / 4 with
            // integer division.
            foreach (int w in d.Press(Keys.Up, K)) yield return w;
            Assert.Equal(12, kyri.MP);
            Assert.Equal(alan.MaxHP / 4, alan.HP);

            // Rondeau's HPtoMP on Kyri: 10 HP paid, (Str + Stam) * 10 / 10 MP given.
            foreach (int w in d.Press(G)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Magic)) yield return w;
            // The backing out runs Character to Magic, then Magic to Character, then Character to
            // Main, each step waited for before the next G.
            foreach (int w in d.Press(G)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Character)) yield return w;
            foreach (int w in d.Press(G)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Main)) yield return w;
            // The main cursor is still on Magic, so one Down reaches Skill; the character page
            // starts on Alan, and Down picks Rondeau.
            foreach (int w in d.Press(Down, K, Down, K)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Skill)) yield return w;
            Assert.Equal(new[] { "HPtoMP^10 HP^Usable" }, GameMenuScreen.skillMenuScreen.MenuItems);
            // The expected values are taken just before the skill runs, so they use whatever Str
            // and Stam the level-up gave.
            int hp = rondeau.HP, mp = kyri.MP + rondeau.Str + rondeau.Stam;
            foreach (int w in d.Press(K)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Character)) yield return w;
            // Two Downs from Alan reach Kyri as the target.
            foreach (int w in d.Press(Down, Down, K)) yield return w;
            Assert.Equal(hp - 10, rondeau.HP);
            Assert.Equal(mp, kyri.MP);
        }

        [Fact]
        public void EquipListsOnlyMatchingItemsAndPutsTheOldOneBackInTheBag()
        {
            GameDriver.Run(d => EquipRules(d));
        }

        static IEnumerable<int> EquipRules(GameDriver d)
        {
            var K = Keys.Enter;
            var Down = Keys.Down;
            foreach (int w in OpenMenu(d)) yield return w;
            Player alan = d.Game1.gameInfo.Party["Alan"];
            // Battle Axe, Knife and Silk Robe are added so the lists can be shown to leave them
            // out for Alan.
            foreach (string item in new[] { "Iron Sword", "Battle Axe", "Knife", "Chain Mail", "Silk Robe", "Power Ring" })
                d.Game1.gamePlayScreen.AddItem(item);
            // items is the number of bag entries before any swap, used for the net count check at
            // the end.
            int str = alan.Str, items = GamePlayScreen.itemList.Count;

            // Equip, Alan, Weapon: only his swords are listed, with the Str gain previewed; Iron
            // Sword goes on, Bronze Sword comes back to the bag.
            foreach (int w in Repeat(d, Down, 3)) yield return w;
            // Three Downs reach Equip, entry 3; the first Enter opens the character page and the
            // second picks Alan.
            foreach (int w in d.Press(K, K)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.CharEquip)) yield return w;
            // Enter on the first slot, Weapon, opens the list of items that fit it.
            foreach (int w in d.Press(K)) yield return w;
            Assert.Equal(GameMenuScreen.MenuType.Equip, GameMenuScreen.menuStatus);
            Assert.Equal(new[] { "Iron Sword^1^null" }, GameMenuScreen.equipMenuScreen.MenuItems);
            // The sword should colour only the Str row; the Def check confirms that unrelated rows
            // are not coloured.
            Assert.True(Gain(d, StatType.str));
            Assert.False(Gain(d, StatType.def));
            foreach (int w in d.Press(K)) yield return w;
            Assert.Equal(GameMenuScreen.MenuType.CharEquip, GameMenuScreen.menuStatus);
            Assert.Equal("Iron Sword", alan.EquipDict["Weapon"]);
            // The expected value is the starting Str plus 10 and minus 5, the test's figures for
            // Iron Sword going on and Bronze Sword coming off.
            Assert.Equal(str + 10 - 5, alan.Str);
            Assert.Equal(0, Amount("Iron Sword"));
            Assert.Equal(1, Amount("Bronze Sword"));
            Assert.Equal("Weapon: Iron Sword", GameMenuScreen.charEquipMenuScreen.MenuItems[0]);

            // Armor: only heavy armor (Chain Mail, not Silk Robe); G leaves it on.
            foreach (int w in d.Press(Down, K)) yield return w;
            // Down moves to Armor, the second entry in the CharEquip list.
            Assert.Equal(new[] { "Chain Mail^1^null" }, GameMenuScreen.equipMenuScreen.MenuItems);
            Assert.True(Gain(d, StatType.def));
            Assert.False(Gain(d, StatType.str));
            // G backs out without equipping anything, so the worn armor is unchanged.
            foreach (int w in d.Press(Keys.G)) yield return w;
            Assert.Equal("Leather Mail", alan.EquipDict["Armor"]);

            // Accessory, into an empty slot: the ring goes on and nothing comes back.
            foreach (int w in d.Press(Down, K)) yield return w;
            Assert.Equal(new[] { "Power Ring^1^null" }, GameMenuScreen.equipMenuScreen.MenuItems);
            foreach (int w in d.Press(K)) yield return w;
            Assert.Equal("Power Ring", alan.EquipDict["Accessory"]);
            Assert.Equal(str + 10 - 5 + 3, alan.Str);
            // Net bag entries: Iron Sword and Power Ring leave at 0 and Bronze Sword returns, so
            // -1 - 1 + 1 = -1.
            Assert.Equal(items - 1, GamePlayScreen.itemList.Count);
        }

        [Fact]
        public void SwitchPartyKeepsAlanNeedsAReserveAndSwapsOrFillsASlot()
        {
            GameDriver.Run(d => SwitchRules(d));
        }

        static IEnumerable<int> SwitchRules(GameDriver d)
        {
            var K = Keys.Enter;
            var Down = Keys.Down;
            foreach (int w in OpenMenu(d, "Jas")) yield return w;
            GameInfo info = d.Game1.gameInfo;
            // Five Downs reach Switch, entry 5 of the main page.
            foreach (int w in Repeat(d, Down, 5)) yield return w;
            foreach (int w in d.Press(K)) yield return w;
            foreach (int w in On(d, GameMenuScreen.MenuType.Switch)) yield return w;
            // The blank third entry is the empty party slot.
            Assert.Equal(new[] { "Alan", "Jas", "" }, GameMenuScreen.switchMenuScreen.MenuItems);

            // Alan cannot leave; with the reserve empty, nobody can.
            foreach (int w in d.Press(K)) yield return w;
            Assert.Equal(GameMenuScreen.MenuType.Switch, GameMenuScreen.menuStatus);
            // The cursor moves to Jas; with Reserve empty, Enter is refused and the party keys
            // stay the same.
            foreach (int w in d.Press(Down, K)) yield return w;
            Assert.Equal(GameMenuScreen.MenuType.Switch, GameMenuScreen.menuStatus);
            Assert.Equal(new[] { "Alan", "Jas" }, info.Party.Keys);

            // With Kyri in the reserve, she takes Jas's place, and Jas then fills the blank slot.
            info.Reserve.Add("Kyri", info.Inactive["Kyri"]);
            info.Inactive.Remove("Kyri");
            // Kyri has just moved from Inactive to Reserve. The cursor is still on Jas, so Enter
            // opens the Reserve page, and the next Enter picks Kyri and swaps her in.
            foreach (int w in d.Press(K)) yield return w;
            Assert.Equal(GameMenuScreen.MenuType.Reserve, GameMenuScreen.menuStatus);
            foreach (int w in d.Press(K)) yield return w;
            Assert.Equal(GameMenuScreen.MenuType.Switch, GameMenuScreen.menuStatus);
            Assert.Equal(new[] { "Alan", "Kyri" }, info.Party.Keys);
            Assert.Equal(new[] { "Jas" }, info.Reserve.Keys);
            // Down to the blank slot, Enter to open Reserve, then Enter to take Jas; the slot is
            // filled rather than swapped, so Reserve ends empty.
            foreach (int w in d.Press(Down, K, K)) yield return w;
            Assert.Equal(new[] { "Alan", "Kyri", "Jas" }, info.Party.Keys);
            Assert.Empty(info.Reserve);
        }
    }
}
