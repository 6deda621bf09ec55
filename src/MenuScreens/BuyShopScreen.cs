/*
 * Runs the buy list of a shop menu. UpdateMenu rebuilds the list each call from
 * ShopMenuScreen.shopContents and refreshes the description and owned count for the selected
 * entry. On confirm it hands off to the quantity menu; on cancel it returns to the buy/sell choice
 * with a fade. LoadSprites builds one walking sprite per party member, UpdateSprites animates the
 * members whose equipment can take the selected item, and DrawMenu marks them with an arrow or
 * "SAME" by how the item would change their stats. Entries are keyed back into
 * GamePlayScreen.itemDict by the text before the first '^'.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using test.GameComponents;
using test.TileEngine;
using test.SpriteClasses;

namespace test.MenuScreens
{
    public class BuyShopScreen:MenuScreen
    {
        /// <summary>
        /// Inventory amount of the selected shop item, shown by DrawMenu. It is 0 when the shop
        /// lists nothing.
        /// </summary>
        int numOwned;
        protected ItemMenuComponent menu;
        /// <summary>
        /// Entries have the form "Name^Cost G^null", e.g. "Potion^50 G^null", and Split('^')[0]
        /// recovers "Potion" for itemDict lookups. This works only while an item's ItemName equals
        /// its itemDict key.
        /// </summary>
        protected List<String> menuItems;

        protected SpriteFont spriteFont;
        Texture2D borderTexture,
            increaseArrow,
            decreaseArrow;
        Vector2 menuPosition,
            numOwnedPos;
        Rectangle itemWindow;
        String itemDescription = "";

        Game1 gameRef;
        /// <summary>
        /// One sprite per party member, in the order LoadSprites walks gameRef.gameInfo.Party.
        /// SpriteName holds the party key.
        /// </summary>
        private List<AnimatedSprite> spriteList;
        /// <summary>
        /// Refreshed by DrawMenu on each draw from the selected item. Both are empty when the shop
        /// has no stock, so no marking branch matches.
        /// </summary>
        private String selectedEquipType = "";
        private String selectedItemType = "";

        public BuyShopScreen(Microsoft.Xna.Framework.Content.ContentManager Content, Game1 gameRef)
            
        {
           
            menuPosition = new Vector2(0, 0);
            // The count text sits at half the viewport width and an eighth of its height, 5 pixels
            // up; an 800x480 viewport gives (400, 55).
            numOwnedPos = new Vector2(Engine.ViewportWidth - Engine.ViewportWidth/2,  Engine.ViewportHeight/8 - 5);
            menuItems = new List<string>();
            spriteFont = Content.Load<SpriteFont>(@"Fonts\dialogueFont");
            menu = new ItemMenuComponent(spriteFont, 1, 12, 1, "");
            borderTexture = Content.Load<Texture2D>(@"Backgrounds\descBG");
            increaseArrow = Content.Load<Texture2D>(@"Sprites\UI\increase_arrow");
            decreaseArrow = Content.Load<Texture2D>(@"Sprites\UI\decrease_arrow");
            // The description background covers the ShopMenuScreen area from the top-left corner.
            itemWindow = new Rectangle(0, 0, GameScreens.ShopMenuScreen.width, GameScreens.ShopMenuScreen.height);
            spriteList = new List<AnimatedSprite>();
            numOwned = 0;
            this.gameRef = gameRef;
        }
        /// <summary>
        /// Must be called before UpdateSprites or DrawSprites show anything, and again when the
        /// party changes, since the list is cleared and rebuilt.
        /// </summary>
        public void LoadSprites()
        {
            spriteList.Clear();

            // The column starts one seventh in from the right edge, and the Y start is also taken
            // from the width; width 800 gives about (686, 100).
            Vector2 position = new Vector2(GameScreens.ShopMenuScreen.width - GameScreens.ShopMenuScreen.width/7,
                GameScreens.ShopMenuScreen.width / 8);

            List<Animation> animationList;

            Animation animation;

            foreach (KeyValuePair<string, GameInformation.Player> player in gameRef.gameInfo.Party)
            {

                animationList = new List<Animation>();

                // Four 3-frame 32x48 animations cut from rows at Y offsets 0, 144, 48 and 96 of
                // the member's sheet. UpdateSprites only resets the first of them.
                animation = new Animation(3, 32, 48, 0, 0);
                animationList.Add(animation);

                animation = new Animation(3, 32, 48, 0, 144);
                animationList.Add(animation);

                animation = new Animation(3, 32, 48, 0, 48);
                animationList.Add(animation);

                animation = new Animation(3, 32, 48, 0, 96);
                animationList.Add(animation);

                // Each member's sheet is loaded from Sprites\ plus the party key, so the key must
                // match a content asset name.
                Texture2D texture = gameRef.Content.Load<Texture2D>(@"Sprites\" + player.Key);

                AnimatedSprite sprite = new AnimatedSprite(gameRef, texture, animationList);
                sprite.SpriteName = player.Key;
                sprite.Position = position;

                spriteList.Add(sprite);

                // Members stack downward 75 pixels apart.
                position.Y = position.Y + 75;
            }

        }
        public override MenuComponent Menu
        {
            get { return menu; }
        }

        public override List<string> MenuItems
        {
            get { return menuItems; }
        }

        /// <summary>
        /// The description here comes from GamePlayScreen.itemList at the menu's selected index,
        /// not from the shop list, and UpdateMenu replaces it on its next call. menuItems holds
        /// whatever the last UpdateMenu built.
        /// </summary>
        public override void LoadMenu()
        {
            menu.Highlight = true;
            foreach (Item i in GameScreens.GamePlayScreen.itemList)
            {
            }

            menuPosition.X = 130;
            menuPosition.Y = 30;
            if (GameScreens.GamePlayScreen.itemList.Count != 0)
                itemDescription = GameScreens.GamePlayScreen.itemList[menu.SelectedIndex].ItemDesc;
            else
                itemDescription = "";
            menu.SetMenuItems(menuItems);
            menu.SetPosition(menuPosition);
        }

        public override void UpdateMenu()
        {
            // Rebuilding every call keeps the list in step with shopContents, so SelectedIndex
            // must stay within the new count.
            menuItems.Clear();


            foreach (String itemName in GameScreens.ShopMenuScreen.shopContents)
            {
                menuItems.Add(GameScreens.GamePlayScreen.itemDict[itemName].ItemName + "^" +
                    GameScreens.GamePlayScreen.itemDict[itemName].ItemCost + " G^null");
            }

            // The description follows the current selection.
            if (menuItems.Count != 0)
            {
                itemDescription = GameScreens.GamePlayScreen.itemDict[menuItems[menu.SelectedIndex].Split('^')[0]].ItemDesc;
            }
            else
                itemDescription = "";
            menu.SetMenuItems(menuItems);

            // A shop with no stock lists nothing, so there is nothing selected to look up.
            numOwned = menuItems.Count == 0 ? 0 : GameScreens.GamePlayScreen.itemDict[menuItems[menu.SelectedIndex].Split('^')[0]].ItemAmount;

            // Input is ignored while the menu lacks focus or either ShopMenuScreen fade is
            // running, so a key press during a transition does nothing.
            if (menu.HasFocus)
            {
                if (!GameScreens.ShopMenuScreen.screenFader.IsFadeOut && !GameScreens.ShopMenuScreen.screenFader.IsFadeIn)
                {
                    if (InputManager.KeyReleased(Keys.Enter) || InputManager.ButtonReleased(GameScreens.LogicalGamer.GetPlayerIndex(GameScreens.LogicalGamerIndex.One), Buttons.A))
                    {
                        // Only affordable items proceed: with 100 Gold, an item costing 100 is
                        // accepted and one costing 101 buzzes, as does an empty shop. Nothing is
                        // bought here; the Quantity menu takes over, and prevStatus records Buy as
                        // the screen to return to.
                        if (menu.MenuItems.Count != 0 && gameRef.gameInfo.Gold >= GameScreens.GamePlayScreen.itemDict[menu.MenuItems[menu.SelectedIndex].Split('^')[0]].ItemCost)
                        {
                            GameScreens.ShopMenuScreen.menuStatus = GameScreens.ShopMenuScreen.MenuType.Quantity;
                            GameScreens.ShopMenuScreen.prevStatus = GameScreens.ShopMenuScreen.MenuType.Buy;
                            Game1.audioManager.PlaySelectSound();
                        }
                        else
                            Game1.audioManager.PlayBuzzSound();
                    }
                    else if (InputManager.KeyReleased(Keys.G) || InputManager.ButtonReleased(GameScreens.LogicalGamer.GetPlayerIndex(GameScreens.LogicalGamerIndex.One), Buttons.B))
                    {
                        // Cancelling resets the selection and scroll offset so the next visit
                        // starts at the top, then begins a fade-out.
                        GameScreens.ShopMenuScreen.menuStatus = GameScreens.ShopMenuScreen.MenuType.BuySell;
                        menu.SelectedIndex = 0;
                        menu.resetOffset();

                        GameScreens.ShopMenuScreen.screenFader.IsFadeOut = true;
                    }
                }

            }

        }
        /// <summary>
        /// A member animates while equipMatch accepts the selected item's ItemType; otherwise its
        /// first animation is put back on frame 0 and stopped. Update runs for every sprite either
        /// way.
        /// </summary>
        public void UpdateSprites(GameTime gameTime)
        {
            foreach (AnimatedSprite sprite in spriteList)
            {
                if (menu.MenuItems.Count != 0 && gameRef.gameInfo.Party[sprite.SpriteName].equipMatch(
                    GameScreens.GamePlayScreen.itemDict[menu.MenuItems[menu.SelectedIndex].Split('^')[0]].ItemType))
                {
                    sprite.IsAnimating = true;
                }
                else
                {
                    sprite.Animation[0].CurrentFrame = 0;
                    sprite.IsAnimating = false;
                }
                sprite.Update(gameTime);
            }
        }

        public override void DrawMenu()
        {
            // Drawn first so the text, menu and marks land on top of it.
            Game1.spriteBatch.Draw(borderTexture,
                    itemWindow,
                    Color.White);

            Game1.spriteBatch.DrawString(spriteFont, itemDescription,
                ItemMenuComponent.descVector, Color.White);

            menu.Draw(Game1.spriteBatch, spriteFont.LineSpacing, menu.Highlight);

            // ItemType is matched against each member's WeaponType or ArmorType, so members who
            // cannot use the item get no mark.
            // With no stock there is no selected item, and no member gets a mark.
            selectedEquipType = menu.MenuItems.Count == 0 ? "" : GameScreens.GamePlayScreen.itemDict[menu.MenuItems[menu.SelectedIndex].Split('^')[0]].EquipType;
            selectedItemType = menu.MenuItems.Count == 0 ? "" : GameScreens.GamePlayScreen.itemDict[menu.MenuItems[menu.SelectedIndex].Split('^')[0]].ItemType;
            Vector2 newPos;
            foreach (AnimatedSprite sprite in spriteList)
            {
                newPos = new Vector2(sprite.Position.X-50, sprite.Position.Y);
                // returnStatusChange is read at index 4 for weapons and index 5 for armor. A
                // positive value draws the increase arrow, a negative one the decrease arrow, and
                // zero draws "SAME", each 50 pixels left of the member's sprite.
                if (selectedEquipType.Equals("Weapon") && gameRef.gameInfo.Party[sprite.SpriteName].WeaponType.Equals(selectedItemType))
                {
                    if (gameRef.gameInfo.Party[sprite.SpriteName].
                        returnStatusChange(GameScreens.GamePlayScreen.itemDict[menu.MenuItems[menu.SelectedIndex].Split('^')[0]].ItemStats, "Weapon")[4] > 0)
                    {
                        DrawIncrease(newPos);
                    }
                    else if (gameRef.gameInfo.Party[sprite.SpriteName].
                        returnStatusChange(GameScreens.GamePlayScreen.itemDict[menu.MenuItems[menu.SelectedIndex].Split('^')[0]].ItemStats, "Weapon")[4] < 0)
                    {
                        DrawDecrease(newPos);
                    }
                    else
                    {
                        DrawEqual(newPos);
                    }
                }
                else if (selectedEquipType.Equals("Armor") && gameRef.gameInfo.Party[sprite.SpriteName].ArmorType.Equals(selectedItemType))
                {
                    if (gameRef.gameInfo.Party[sprite.SpriteName].
                        returnStatusChange(GameScreens.GamePlayScreen.itemDict[menu.MenuItems[menu.SelectedIndex].Split('^')[0]].ItemStats, "Armor")[5] > 0)
                    {
                        DrawIncrease(newPos);
                    }
                    else if (gameRef.gameInfo.Party[sprite.SpriteName].
                        returnStatusChange(GameScreens.GamePlayScreen.itemDict[menu.MenuItems[menu.SelectedIndex].Split('^')[0]].ItemStats, "Armor")[5] < 0)
                    {
                        DrawDecrease(newPos);
                    }
                    else
                    {
                        DrawEqual(newPos);
                    }
                }
                else if (selectedEquipType.Equals("Accessory") && gameRef.gameInfo.Party[sprite.SpriteName].AccessoryType.Equals(selectedItemType))
                {
                }
            }

            // Drawn last, from the numOwned value that UpdateMenu stored.
            Game1.spriteBatch.DrawString(spriteFont, "(In Inventory: " + numOwned + ")", numOwnedPos, Color.White);
        }
        /// <summary>
        /// The three mark helpers draw at the given position with no tint. DrawEqual uses text
        /// instead of a texture.
        /// </summary>
        public void DrawIncrease(Vector2 position)
        {
            Game1.spriteBatch.Draw(increaseArrow, position, Color.White);
        }
        public void DrawDecrease(Vector2 position)
        {
            Game1.spriteBatch.Draw(decreaseArrow, position, Color.White);
        }
        public void DrawEqual(Vector2 position)
        {
            Game1.spriteBatch.DrawString(spriteFont, "SAME", position, Color.White);
        }
        /// <summary>
        /// Draws each member sprite in list order. Call it after UpdateSprites to show the current
        /// animation state.
        /// </summary>
        public void DrawSprites(GameTime gameTime)
        {
            foreach (AnimatedSprite sprite in spriteList)
            {
                sprite.Draw(gameTime);
            }
        }
    }
}
