/*
 * Walks the hero into the inn and drives the merchant's shop and the save and load screens by key
 * presses. It then checks gold, bag counts, page states and, through Mark, pixels read back from
 * the screen. Shop scenarios run EnterInn, then OpenShop, with ShopTo waiting between pages;
 * ShopMenuScreen keeps its state in statics that the asserts read directly. The save tests write
 * or check files through SaveFile under TEST_SAVE_DIR, and compare Snapshot arrays taken before
 * saving and after loading. Each scenario forwards the driver's yields so it stays one iterator
 * run by GameDriver.Run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using test.GameComponents;
using test.GameInformation;
using test.GameScreens;
using test.SpriteClasses;
using Xunit;

namespace test.Tests
{
    /// <summary>
    /// The merchant's shop in the inn (event 2), and saving and loading the game.
    /// </summary>
    public class ShopAndSaveTests
    {
        /// <summary>
        /// True only when the fader is neither fading out nor fading in; the waits below use it so
        /// that no key is sent mid-fade.
        /// </summary>
        static bool Idle(ScreenFader fader)
        {
            return !fader.IsFadeOut && !fader.IsFadeIn;
        }

        /// <summary>
        /// The mark drawn 50 pixels left of a member's sprite in the buy list, read off the screen:
        /// "up" (green arrow), "down" (red arrow), "SAME" (white text) or "" (none).
        /// </summary>
        static string Mark(GameDriver d, AnimatedSprite member)
        {
            // The 48 by 16 area starts 50 pixels left of the sprite, at its top edge.
            Rectangle area = new Rectangle((int)member.Position.X - 50, (int)member.Position.Y, 48, 16);
            Color[] pixels = new Color[area.Width * area.Height];
            d.Game1.GraphicsDevice.GetBackBufferData(area, pixels, 0, pixels.Length);
            // The index is row times width plus column, so the pixel at (8, 8) is 8 * 48 + 8 =
            // 392.
            Color arrow = pixels[8 * area.Width + 8];
            // An arrow needs the sampled pixel strongly green with little red, or strongly red
            // with little green; anything else falls through to a scan of the whole area for
            // near-white text, and no such pixel means no mark.
            if (arrow.G > 200 && arrow.R < 50)
                return "up";
            if (arrow.R > 200 && arrow.G < 50)
                return "down";
            return pixels.Any(c => c.R > 200 && c.G > 200 && c.B > 200) ? "SAME" : "";
        }

        /// <summary>
        /// From the first map: up through the inn door (the door stack gets the town).
        /// </summary>
        static IEnumerable<int> EnterInn(GameDriver d)
        {
            GamePlayScreen g = d.Game1.gamePlayScreen;
            // The hero is placed just below the inn door and Up is held until the move triggers
            // the map change; the wait needs map index 2 with its fade finished.
            g.playerSprite.RealPosition = new Vector2(896, 290);
            foreach (int w in d.Hold(Keys.Up, 20)) yield return w;
            foreach (int w in d.Wait(() => g.CurrentMapIndex == 2 && Idle(GamePlayScreen.screenFader))) yield return w;
        }

        /// <summary>
        /// Into the inn, beside the merchant, B for his greeting and B again for his shop.
        /// </summary>
        static IEnumerable<int> OpenShop(GameDriver d)
        {
            foreach (int w in EnterInn(d)) yield return w;
            // 448, 176 puts the hero beside the merchant, and the wait only ends once the second B
            // has enabled shopScreen.
            d.Game1.gamePlayScreen.playerSprite.RealPosition = new Vector2(448, 176);
            foreach (int w in d.Press(Keys.B, 10)) yield return w;
            foreach (int w in d.Press(Keys.B, 10)) yield return w;
            foreach (int w in d.Wait(() => d.Game1.shopScreen.Enabled)) yield return w;
        }

        static IEnumerable<int> ShopTo(GameDriver d, ShopMenuScreen.MenuType status)
        {
            // Same shape as On in the menu tests: the page must match and ShopMenuScreen's fader
            // must be idle.
            return d.Wait(() => ShopMenuScreen.menuStatus == status && Idle(ShopMenuScreen.screenFader));
        }

        [Fact]
        public void TheMerchantSellsAndBuys()
        {
            GameDriver.Run(d => Merchant(d));
        }

        static IEnumerable<int> Merchant(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            foreach (int w in OpenShop(d)) yield return w;
            GameInfo info = d.Game1.gameInfo;
            Item sword = GamePlayScreen.itemDict["Iron Sword"], potion = GamePlayScreen.itemDict["Potion"];

            // Buy: the stock with its prices and the count owned.
            foreach (int w in d.Press(Keys.Enter)) yield return w;
            foreach (int w in ShopTo(d, ShopMenuScreen.MenuType.Buy)) yield return w;
            var buy = ShopMenuScreen.buyShopScreen;
            // The stock has 15 entries, each joining the name, the price and a last field with ^.
            // numOwned is read by field name and here counts the 3 Potions of the first entry.
            Assert.Equal(15, buy.MenuItems.Count);
            Assert.Equal("Potion^30 G^null", buy.MenuItems[0]);
            Assert.Equal(3, GameDriver.Field<int>(buy, "numOwned"));
            // Each row: Alan moving or not, and his mark.
            AnimatedSprite alan = GameDriver.Field<List<AnimatedSprite>>(buy, "spriteList").Single();
            // Nine Downs from Potion, index 0, reach Knife at index 9.
            for (int i = 0; i < 9; i++)
                foreach (int w in d.Press(Keys.Down)) yield return w;
            Assert.Equal("Knife^50 G^null", buy.MenuItems[buy.Menu.SelectedIndex]);
            // A still sprite with no mark is what the list shows for Knife, which EquipRules'
            // weapon list also leaves out for Alan.
            Assert.False(alan.IsAnimating);
            Assert.Equal("", Mark(d, alan));
            foreach (int w in d.Press(Keys.Down)) yield return w;
            Assert.Equal("Leather Mail^100 G^null", buy.MenuItems[buy.Menu.SelectedIndex]);
            Assert.True(alan.IsAnimating);
            // SAME appears for Leather Mail, the armor Alan already wears, as EquipRules finds in
            // his Armor slot.
            Assert.Equal("SAME", Mark(d, alan));
            // Chain Mail is equipped on Alan directly, and after three yielded steps for a redraw,
            // Leather Mail now rates down against it.
            GamePlayScreen.itemDict["Chain Mail"].Equip(info.Party["Alan"], "Armor");
            yield return 3;
            Assert.Equal("down", Mark(d, alan));
            // Three Ups go from index 10 back to Iron Sword at index 7.
            foreach (int w in d.Press(Keys.Up, Keys.Up, Keys.Up)) yield return w;
            Assert.Equal("Iron Sword^400 G^null", buy.MenuItems[buy.Menu.SelectedIndex]);
            Assert.True(alan.IsAnimating);
            Assert.Equal("up", Mark(d, alan));

            // Two swords: 800 G out, two in the bag.
            foreach (int w in d.Press(Keys.Enter, Keys.Up, Keys.Enter)) yield return w;
            Assert.Equal(ShopMenuScreen.MenuType.Buy, ShopMenuScreen.menuStatus);
            // Enter opened the amount box at 1, Up raised it to 2, and Enter bought them: 2 * 400
            // = 800, so 1200 left means the new game began with 2000.
            Assert.Equal(1200, info.Gold);
            Assert.Equal(2, sword.ItemAmount);
            // numOwned follows the selected entry, so it now counts the two swords.
            Assert.Equal(2, GameDriver.Field<int>(buy, "numOwned"));

            // Too little gold: a buzz, no amount to choose.
            info.Gold = 399;
            // 399 is one gold short of a sword, so Enter neither opens the amount box nor spends
            // anything.
            foreach (int w in d.Press(Keys.Enter)) yield return w;
            Assert.Equal(ShopMenuScreen.MenuType.Buy, ShopMenuScreen.menuStatus);
            Assert.Equal(399, info.Gold);
            Assert.Equal(2, sword.ItemAmount);

            // Sell one potion at half its price.
            foreach (int w in d.Press(Keys.G)) yield return w;
            foreach (int w in ShopTo(d, ShopMenuScreen.MenuType.BuySell)) yield return w;
            // From BuySell, Down moves from Buy to Sell.
            foreach (int w in d.Press(Keys.Down, Keys.Enter)) yield return w;
            foreach (int w in ShopTo(d, ShopMenuScreen.MenuType.Sell)) yield return w;
            // Sell entries add the owned count: 3 potions at 15 G each, half of the 30 G buy
            // price.
            Assert.Equal("Potion^3^15 G^null", ShopMenuScreen.sellShopScreen.MenuItems[0]);
            // The first Enter picks the potion, and the second accepts the default amount of 1.
            foreach (int w in d.Press(Keys.Enter, Keys.Enter)) yield return w;
            Assert.Equal(399 + 15, info.Gold);
            Assert.Equal(2, potion.ItemAmount);

            // Exit: back on the inn's map.
            foreach (int w in d.Press(Keys.G)) yield return w;
            foreach (int w in ShopTo(d, ShopMenuScreen.MenuType.BuySell)) yield return w;
            // BuySell's cursor is still on Sell, so Down lands on the exit entry below it.
            foreach (int w in d.Press(Keys.Down, Keys.Enter)) yield return w;
            foreach (int w in d.Wait(() => d.Game1.gamePlayScreen.Enabled)) yield return w;
            Assert.False(d.Game1.shopScreen.Enabled);
            // Map index 2 is the inn, the same index EnterInn waits for.
            Assert.Equal(2, d.Game1.gamePlayScreen.CurrentMapIndex);

            // A shop with no stock: its buy list is empty, Enter there buzzes, G goes back.
            GamePlayScreen.eventList[2].CommandList = "shop";
            // Event 2's command list is now just shop, which the asserts show opens a shop with no
            // entries; the hero is still beside the merchant, so the same two B presses reopen it.
            foreach (int w in d.Press(Keys.B, 10)) yield return w;
            foreach (int w in d.Press(Keys.B, 10)) yield return w;
            foreach (int w in d.Wait(() => d.Game1.shopScreen.Enabled)) yield return w;
            foreach (int w in d.Press(Keys.Enter)) yield return w;
            foreach (int w in ShopTo(d, ShopMenuScreen.MenuType.Buy)) yield return w;
            Assert.Empty(buy.MenuItems);
            // With nothing listed, Enter keeps the Buy page.
            foreach (int w in d.Press(Keys.Enter)) yield return w;
            Assert.Equal(ShopMenuScreen.MenuType.Buy, ShopMenuScreen.menuStatus);
            foreach (int w in d.Press(Keys.G)) yield return w;
            foreach (int w in ShopTo(d, ShopMenuScreen.MenuType.BuySell)) yield return w;
        }

        [Fact]
        public void TheAmountIsCappedByGoldByTheBagOf99AndByWhatIsOwned()
        {
            GameDriver.Run(d => Caps(d));
        }

        static IEnumerable<int> Caps(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            foreach (int w in OpenShop(d)) yield return w;
            GameInfo info = d.Game1.gameInfo;
            Item sword = GamePlayScreen.itemDict["Iron Sword"], potion = GamePlayScreen.itemDict["Potion"];
            foreach (int w in d.Press(Keys.Enter)) yield return w;
            foreach (int w in ShopTo(d, ShopMenuScreen.MenuType.Buy)) yield return w;

            // 1000 G buys at most two swords of 400: Down from one wraps to two, Up from two to one.
            info.Gold = 1000;
            // Seven Downs from Potion reach Iron Sword at index 7.
            for (int i = 0; i < 7; i++)
                foreach (int w in d.Press(Keys.Down)) yield return w;
            // Traced: the amount starts at 1, Up goes to 2, Up past the cap of 2 wraps to 1, and
            // Down below 1 wraps to 2; Enter buys two, leaving 1000 - 800 = 200.
            foreach (int w in d.Press(Keys.Enter, Keys.Up, Keys.Up, Keys.Down, Keys.Enter)) yield return w;
            Assert.Equal(200, info.Gold);
            Assert.Equal(2, sword.ItemAmount);

            // 97 potions: two more fill the bag.
            info.Gold = 2000;
            // 97 potions leave room for 99 - 97 = 2 more.
            potion.ItemAmount = 97;
            // Seven Ups go back from Iron Sword to Potion at index 0.
            for (int i = 0; i < 7; i++)
                foreach (int w in d.Press(Keys.Up)) yield return w;
            Assert.Equal("Potion^30 G^null", ShopMenuScreen.buyShopScreen.MenuItems[ShopMenuScreen.buyShopScreen.Menu.SelectedIndex]);
            // Down from 1 wraps to the cap of 2, so two potions cost 2 * 30 = 60 G.
            foreach (int w in d.Press(Keys.Enter, Keys.Down, Keys.Enter)) yield return w;
            Assert.Equal(99, potion.ItemAmount);
            Assert.Equal(2000 - 60, info.Gold);

            // A full bag buys none: a buzz, and the amount box stays.
            foreach (int w in d.Press(Keys.Enter, Keys.Enter)) yield return w;
            // The first Enter opened the amount box; with a cap of 0, the second Enter is refused
            // and the page stays Quantity.
            Assert.Equal(ShopMenuScreen.MenuType.Quantity, ShopMenuScreen.menuStatus);
            Assert.Equal(99, potion.ItemAmount);
            Assert.Equal(2000 - 60, info.Gold);
            // G closes the amount box and returns to Buy.
            foreach (int w in d.Press(Keys.G)) yield return w;
            Assert.Equal(ShopMenuScreen.MenuType.Buy, ShopMenuScreen.menuStatus);

            // Selling: Down from one wraps to all 99 owned, at 15 G each; the potions leave the list.
            foreach (int w in d.Press(Keys.G)) yield return w;
            foreach (int w in ShopTo(d, ShopMenuScreen.MenuType.BuySell)) yield return w;
            // This visit never left Buy on the BuySell page, so Down and Enter open Sell.
            foreach (int w in d.Press(Keys.Down, Keys.Enter)) yield return w;
            foreach (int w in ShopTo(d, ShopMenuScreen.MenuType.Sell)) yield return w;
            // Enter picks Potion, Down from 1 wraps to all 99 owned, and Enter sells them: 99 * 15
            // = 1485, so 1940 + 1485 = 3425 G.
            foreach (int w in d.Press(Keys.Enter, Keys.Down, Keys.Enter)) yield return w;
            Assert.Equal(2000 - 60 + 99 * 15, info.Gold);
            Assert.Equal(0, potion.ItemAmount);
            // At a count of 0 the potion leaves itemList, and its sell entry is gone too.
            Assert.DoesNotContain(potion, GamePlayScreen.itemList);
            Assert.DoesNotContain(ShopMenuScreen.sellShopScreen.MenuItems, s => s.StartsWith("Potion"));
        }

        static string SaveFile(int slot)
        {
            // slot is zero-based, so SaveFile(1) is the second slot's file; Path.Combine throws if
            // TEST_SAVE_DIR is unset.
            return Path.Combine(Environment.GetEnvironmentVariable("TEST_SAVE_DIR"), Global.containerName, Global.slotList[slot]);
        }

        /// <summary>
        /// G on the map, then the main menu entry (6 Save Game, 7 Load Game), then the slot.
        /// </summary>
        static IEnumerable<int> SlotFromMenu(GameDriver d, int entry, int slot)
        {
            // entry counts Downs from the top of the main page and slot counts Downs on the save
            // and load list, both zero-based; the last Enter saves or loads.
            foreach (int w in d.Press(Keys.G)) yield return w;
            foreach (int w in d.Wait(() => d.Game1.itemScreen.Enabled)) yield return w;
            for (int i = 0; i < entry; i++)
                foreach (int w in d.Press(Keys.Down)) yield return w;
            foreach (int w in d.Press(Keys.Enter)) yield return w;
            foreach (int w in d.Wait(() => d.Game1.saveLoadScreen.Enabled)) yield return w;
            for (int i = 0; i < slot; i++)
                foreach (int w in d.Press(Keys.Down)) yield return w;
            foreach (int w in d.Press(Keys.Enter)) yield return w;
        }

        static string[] Snapshot(GameDriver d)
        {
            // Each element renders one part of the game state as text, so two snapshots compare
            // with Assert.Equal and RoundTrip can check each element separately. The eleven
            // elements are position and camera, bag, party, reserve, inactive, gold, null event
            // indexes, the inn's sprites, added sprites, portal stack and hero name.
            GamePlayScreen g = d.Game1.gamePlayScreen;
            // A member renders as Name:Level:HP:MP:Experience followed by its equipment joined
            // with /, in dictionary order.
            Func<Dictionary<string, Player>, string> members = dict => string.Join(",", dict.Values.Select(p =>
                p.Name + ":" + p.Level + ":" + p.HP + ":" + p.MP + ":" + p.Experience + ":" + string.Join("/", p.EquipDict.Values)));
            return new string[]
            {
                g.CurrentMapIndex + " " + g.playerSprite.RealPosition + " " + Session.Camera.Position,
                string.Join(",", GamePlayScreen.itemList.Select(i => i.ItemName + ":" + i.ItemAmount)),
                members(d.Game1.gameInfo.Party), members(d.Game1.gameInfo.Reserve), members(d.Game1.gameInfo.Inactive),
                d.Game1.gameInfo.Gold.ToString(),
                string.Join(",", Enumerable.Range(0, GamePlayScreen.eventList.Count).Where(i => GamePlayScreen.eventList[i] == null)),
                g.CurrentMapIndex == 2 ? string.Join(",", GamePlayScreen.spriteList.Select(s => s.SpriteName)) : "",
                string.Join(",", GameDriver.Field<Dictionary<int, List<AnimatedSprite>>>(g, "addedSprites").SelectMany(p => p.Value.Select(s =>
                    p.Key + ":" + s.SpriteName + ":" + s.RealPosition + ":" + s.Dialogue + ":" + s.CurrentAnimation))),
                string.Join(",", GameDriver.Field<Stack<PortalInfo>>(g, "portalStack").Select(p => p.mapIndex + ":" + p.portalVector)),
                GamePlayScreen.HERO_NAME
            };
        }

        [Fact]
        public void ASavedSlotShowsItsGameAndLoadsItAllBack()
        {
            GameDriver.Run(d => RoundTrip(d));
        }

        static IEnumerable<int> RoundTrip(GameDriver d)
        {
            // Trial mode is turned off first; TrialModeRefusesSavingAndLoading shows that it
            // blocks saving and loading.
            Guide.IsTrialMode = false;
            foreach (int w in d.StartNewGame()) yield return w;
            GamePlayScreen g = d.Game1.gamePlayScreen;
            GameInfo info = d.Game1.gameInfo;

            // Through the inn door, and the chest there opened (Full Revive in, chest gone).
            foreach (int w in EnterInn(d)) yield return w;
            // The wait matches any sprite name starting with treasure, so it ends only once the
            // chest sprite has left the inn's list.
            g.playerSprite.RealPosition = new Vector2(576, 140);
            foreach (int w in d.Press(Keys.B, 10)) yield return w;
            foreach (int w in d.Press(Keys.B, 10)) yield return w;
            foreach (int w in d.Wait(() => !GamePlayScreen.spriteList.Any(s => s.SpriteName.StartsWith("treasure")))) yield return w;
            Assert.Equal(1, GamePlayScreen.itemDict["Full Revive"].ItemAmount);

            // The rest set directly: party, reserve, levels, equipment, gold, time, a finished
            // event and an added sprite.
            Player alan = info.Party["Alan"], jas = info.Inactive["Jas"], kyri = info.Inactive["Kyri"];
            // Jas and Kyri leave Inactive before joining Party and Reserve, so no member sits in
            // two lists.
            info.Inactive.Remove("Jas");
            info.Inactive.Remove("Kyri");
            info.Party.Add("Jas", jas);
            info.Reserve.Add("Kyri", kyri);
            alan.Experience = 60;
            alan.CheckLevelUp();
            jas.Experience = 160;
            jas.CheckLevelUp();
            jas.CheckLevelUp();
            jas.HP = 33;
            kyri.MP = 7;
            GamePlayScreen.itemDict["Iron Sword"].Equip(alan, "Weapon");
            GamePlayScreen.itemDict["Power Ring"].Equip(jas, "Accessory");
            g.AddItem("Tent");
            info.Gold = 1234;
            // 3725 seconds is 1 hour, 2 minutes and 5 seconds, which the slot shows as 01:02: and
            // then the seconds; only that prefix is checked because play time keeps running.
            info.PreviousTime = 3725;
            GamePlayScreen.eventList[7] = null;
            // The dialogue holds a colon and a comma, both separators in the save text that
            // TitleLoad writes.
            AnimatedSprite added = g.AddSprite("Villager", new Vector2(100, 200));
            added.Dialogue = "Hello, there: welcome.";
            added.CurrentAnimation = AnimationKey.Left;
            g.AddEventSprite(added);
            yield return 2;
            string[] saved = Snapshot(d);

            // Save in slot 2: the file, then the slot shows the area, play time, level and faces.
            foreach (int w in SlotFromMenu(d, 6, 1)) yield return w;
            // Only index 1 gets a file; index 0 stays absent.
            Assert.True(File.Exists(SaveFile(1)));
            Assert.False(File.Exists(SaveFile(0)));
            string slot = d.Game1.saveLoadScreen.Menu.MenuItems[1];
            // The slot text is the area name, the time and a Level line, separated by \n.
            Assert.StartsWith("2 Inn\n01:02:", slot);
            Assert.EndsWith("\nLevel: 2\n", slot);
            Assert.Equal("<Empty>", d.Game1.saveLoadScreen.Menu.MenuItems[0]);
            // partySlotInfo holds the member names for each slot's faces; slot 1 lists the party
            // but not the reserve.
            Assert.Equal(new[] { "Alan", "Jas" }, GameDriver.Field<List<List<string>>>(d.Game1.saveLoadScreen, "partySlotInfo")[1]);

            // Back to the map, everything changed by a new game, an item the save lacks and another
            // name...
            foreach (int w in d.Press(Keys.G)) yield return w;
            foreach (int w in d.Wait(() => d.Game1.itemScreen.Enabled)) yield return w;
            foreach (int w in d.Press(Keys.G)) yield return w;
            foreach (int w in d.Wait(() => g.Enabled)) yield return w;
            // NewGame resets the game state, and Revive and the name Zed add a bag entry and a
            // hero name that the save lacks.
            g.NewGame();
            g.AddItem("Revive");
            GamePlayScreen.HERO_NAME = "Zed";
            foreach (int w in d.Wait(() => Idle(GamePlayScreen.screenFader))) yield return w;
            string[] changed = Snapshot(d);
            // Every element must differ here; otherwise the final equality could pass for an
            // element that loading never restored.
            for (int i = 0; i < saved.Length; i++)
                Assert.True(saved[i] != changed[i], "field " + i + " of the save was not changed before loading: " + saved[i]);

            // ...and loading slot 2 from the menu brings it all back.
            foreach (int w in SlotFromMenu(d, 7, 1)) yield return w;
            foreach (int w in d.Wait(() => g.Enabled && Idle(GamePlayScreen.screenFader))) yield return w;
            Assert.Equal(saved, Snapshot(d));
            // Revive, which is not in the save, is back to 0, so loading resets counts instead of
            // only adding to them.
            Assert.Equal(0, GamePlayScreen.itemDict["Revive"].ItemAmount);
            // GameTime resumes from the saved 3725, and the upper bound leaves room for the time
            // spent loading.
            Assert.InRange(info.GameTime, 3725, 3800);
            // Exactly one removed sprite is recorded for map index 2, where the chest was opened.
            Assert.Single(GameDriver.Field<Dictionary<int, List<AnimatedSprite>>>(g, "removedSprites")[2]);
        }

        [Fact]
        public void TheTitleLoadsASaveAndAnEmptySlotLoadsNothing()
        {
            GameDriver.Run(d => TitleLoad(d));
        }

        static IEnumerable<int> TitleLoad(GameDriver d)
        {
            Guide.IsTrialMode = false;
            // A game saved in the inn, in slot 1 (as TriggerSave writes it), before the game starts.
            Directory.CreateDirectory(Path.GetDirectoryName(SaveFile(0)));
            // The directory is created first because File.WriteAllText does not create folders.
            // The asserts below read back this file's area, position, bag, events 5 and 7, time,
            // gold, party, reserve, portal and hero name.
            File.WriteAllText(SaveFile(0), string.Join("\n",
                "", "", "0 0", "300 400", "2 Inn", "Potion:5,Tent:1,", "5,7,", "100.5", "777",
                "Alan:50:10:60:Iron Sword:Leather Mail:<Empty>:2,Jas:140:10:0:Hand Axe:Leather Mail:<Empty>:1,",
                "Kyri:90:45:0:Wooden Rod:Cloth Robe:<Empty>:1,",
                "Lin:100:20:0:Iron Dagger:Leather Vest:<Empty>:1,Rondeau:80:50:0:Oak Staff:Cloth Robe:<Empty>:1,",
                "0:896:290,", "Bo", ""));
            yield return 5;
            foreach (int w in d.Press(Keys.Space, 10)) yield return w;
            foreach (int w in d.Press(Keys.Down, Keys.Enter)) yield return w;
            foreach (int w in d.Wait(() => d.Game1.saveLoadScreen.Enabled)) yield return w;
            // 100.5 seconds shows as 00:01:40 with the half second dropped; the other two slots
            // have no file and read <Empty>.
            Assert.Equal(new[] { "2 Inn\n00:01:40\nLevel: 2\n", "<Empty>", "<Empty>" }, d.Game1.saveLoadScreen.Menu.MenuItems);

            // An empty slot loads nothing.
            foreach (int w in d.Press(Keys.Down, Keys.Enter)) yield return w;
            // Down and Enter chose the empty second slot; after 10 steps the load screen is still
            // up and no game has started.
            yield return 10;
            Assert.True(d.Game1.saveLoadScreen.Enabled);
            Assert.False(d.Game1.gamePlayScreen.Enabled);

            // Slot 1 starts the saved game.
            foreach (int w in d.Press(Keys.Up, Keys.Enter)) yield return w;
            // Up and Enter load the first slot.
            GamePlayScreen g = d.Game1.gamePlayScreen;
            foreach (int w in d.Wait(() => g.Enabled && Idle(GamePlayScreen.screenFader))) yield return w;
            GameInfo info = d.Game1.gameInfo;
            Assert.Equal("Bo", GamePlayScreen.HERO_NAME);
            Assert.Equal(2, g.CurrentMapIndex);
            Assert.Equal(new Vector2(300, 400), g.playerSprite.RealPosition);
            Assert.Equal(new[] { "Potion:5", "Tent:1" }, GamePlayScreen.itemList.Select(i => i.ItemName + ":" + i.ItemAmount));
            Assert.Equal(777, info.Gold);
            // GameTime starts from the saved 100.5 and keeps counting while loading, hence the
            // range.
            Assert.InRange(info.GameTime, 100.5, 160);
            Assert.Equal(new[] { "Alan", "Jas" }, info.Party.Keys);
            Assert.Equal(new[] { "Kyri" }, info.Reserve.Keys);
            Assert.Equal(2, info.Party["Alan"].Level);
            Assert.Equal(50, info.Party["Alan"].HP);
            Assert.Equal("Iron Sword", info.Party["Alan"].EquipDict["Weapon"]);
            // Events 5 and 7, listed in the file, are null after loading, while the merchant's
            // event 2 is kept.
            Assert.Null(GamePlayScreen.eventList[5]);
            Assert.Null(GamePlayScreen.eventList[7]);
            Assert.NotNull(GamePlayScreen.eventList[2]);
            // The portal stack is rebuilt from the file's single entry, the spot below the inn
            // door that EnterInn uses.
            Assert.Equal(new Vector2(896, 290), GameDriver.Field<Stack<PortalInfo>>(g, "portalStack").Single().portalVector);
        }

        [Fact]
        public void TrialModeRefusesSavingAndLoading()
        {
            GameDriver.Run(d => Trial(d));
        }

        static IEnumerable<int> Trial(GameDriver d)
        {
            // Trial mode must be on at the start; the other save tests turn it off themselves.
            Assert.True(Guide.IsTrialMode);
            // Load Game on the title: a buzz, the title stays.
            yield return 5;
            foreach (int w in d.Press(Keys.Space, 10)) yield return w;
            foreach (int w in d.Press(Keys.Down, Keys.Enter)) yield return w;
            // After 10 steps with no wait condition, the title is still enabled and the load
            // screen never opened.
            yield return 10;
            Assert.True(d.Game1.startScreen.Enabled);
            Assert.False(d.Game1.saveLoadScreen.Enabled);
            // Up puts the title cursor back on its first entry before the new game starts.
            foreach (int w in d.Press(Keys.Up)) yield return w;
            foreach (int w in d.StartNewGame()) yield return w;

            // Save Game and Load Game in the game menu: a buzz, the menu stays, no file.
            foreach (int w in d.Press(Keys.G)) yield return w;
            foreach (int w in d.Wait(() => d.Game1.itemScreen.Enabled)) yield return w;
            // Six Downs reach Save Game, where Enter is refused; one more Down reaches Load Game,
            // which is refused too.
            for (int i = 0; i < 6; i++)
                foreach (int w in d.Press(Keys.Down)) yield return w;
            foreach (int w in d.Press(Keys.Enter, 10)) yield return w;
            foreach (int w in d.Press(Keys.Down)) yield return w;
            foreach (int w in d.Press(Keys.Enter, 10)) yield return w;
            Assert.True(d.Game1.itemScreen.Enabled);
            Assert.False(d.Game1.saveLoadScreen.Enabled);
            // The save directory does not exist, so nothing was written.
            Assert.False(Directory.Exists(Path.GetDirectoryName(SaveFile(0))));
        }
    }
}
