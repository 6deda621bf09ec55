/*
 * Drives target selection in battle after Attack, Item, Magic or Skill has been chosen, reading
 * and writing BattleScreen's static state. UpdateMenu acts only while the menu has focus and picks
 * a path from BattleScreen.PrevStatus. The attack path cycles through monsters only, while the
 * other path cycles one ring of team members followed by monsters. Confirming pushes a Tuple3 onto
 * BattleScreen.MoveList holding a "Kind|name" key, the acting team sprite and the target.
 * HandleSelectionDone then consumes one queued action and either moves on to the next team member
 * or begins the turn sequence. DrawMenu places a pointer on the current target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using test.GameComponents;
using test.GameInformation;
using test.GameScreens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace test.MenuScreens
{
    public class ChooseMenuScreen : MenuScreen
    {
        protected MenuComponent menu;
        protected List<String> menuItems;
        protected SpriteFont spriteFont;

        //Targeting Options
        private Game1 gameRef;
        /// <summary>
        /// Drawn with its bottom-right corner at the target sprite's top-left corner (see
        /// DrawMenu).
        /// </summary>
        protected Texture2D battlePointerTexture;
        /// <summary>
        /// True means TargetedTeam indexes teamSprites; false means TargetedEnemy indexes
        /// monsterSprites. It starts true and flips only when navigation crosses between the two
        /// lists. HandleSelectionDone does not reset it, so the side carries over to the next
        /// selection unless it is set through TargetingTeam.
        /// </summary>
        private bool targetingTeam;

        /// <summary>
        /// Loads the dialogue font and pointer texture from the given content manager, and keeps
        /// gameRef so that item use can reach the inventory.
        /// </summary>
        public ChooseMenuScreen(ContentManager Content, Game1 gameRef)
        {
            this.gameRef = gameRef;
            spriteFont = Content.Load<SpriteFont>(@"Fonts\dialogueFont");
            menu = new MenuComponent(spriteFont, 5);
            menuItems = new List<String>();
            targetingTeam = true;
            battlePointerTexture = Content.Load<Texture2D>(@"Sprites\UI\battle_pointer");
        }


        public override void LoadMenu()
        {
        }

        public override MenuComponent Menu
        {
            get { return menu; }
        }

        public override List<String> MenuItems
        {
            get { return menuItems; }
        }

        public bool TargetingTeam
        {
            get { return targetingTeam; }
            set { targetingTeam = value; }
        }

        public override void UpdateMenu()
        {
            if(menu.HasFocus)
            { 
                // Attack only ever targets monsters, so it has its own handler that never reads or
                // changes targetingTeam.
                if(BattleScreen.PrevStatus == BattleScreen.MenuType.Attack)
                    HandleAttackSelection();
                else 
                    HandleFullSelection();
            }
                
        }

        /// <summary>
        /// Called after a confirmed choice. It removes the front action from
        /// BattleScreen.actionQueue, then resets the action and item menu selections and
        /// TargetedTeam to 0. If the queue is now empty, every team member has chosen: the turn
        /// counter restarts at 0, monster moves are enqueued and sequence info is set before
        /// switching to BeginSequence. Otherwise control returns to the action menu for the next
        /// team member. Both branches restart the action menu's stopwatch.
        /// </summary>
        private void HandleSelectionDone()
        {
            // Queue.Dequeue throws InvalidOperationException on an empty queue, so each
            // confirmation must match one queued action.
            BattleScreen.actionQueue.Dequeue();
            BattleScreen.actionMenuScreen.Menu.SelectedIndex = 0;
            BattleScreen.battleItemMenuScreen.Menu.SelectedIndex = 0;
            BattleScreen.TargetedTeam = 0;

            //If one turn (per team) completed, start sequence process
            if (BattleScreen.actionQueue.Count == 0)
            {
                BattleScreen.CurrentTeamTurn = 0;
                BattleScreen.EnqueueMonsterMoves();
                BattleScreen.SetSequenceInfo();
                BattleScreen.MenuStatus = BattleScreen.MenuType.BeginSequence;
            }
            else
            {
                BattleScreen.MenuStatus = BattleScreen.MenuType.Action;
                BattleScreen.CurrentTeamTurn++;
            }
            BattleScreen.actionMenuScreen.StopWatch.Start();
        }

        /// <summary>
        /// Cycles TargetedEnemy through monsterSprites with wraparound. Confirming pushes the
        /// attack and ends the selection; G or X goes back to the action menu.
        /// </summary>
        private void HandleAttackSelection()
        {
            //select enemy
            if (InputManager.KeyReleased(Keys.Enter) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A))
            {
                // The key joins "Attack|" with "Attack" plus the attacker's SpriteName; for
                // example, a sprite named Hero gives "Attack|AttackHero". The attacker is the team
                // sprite at CurrentTeamTurn.
                if(BattleScreen.PrevStatus == BattleScreen.MenuType.Attack)
                    BattleScreen.MoveList.Push(new Tuple3<string, Sprite, Sprite>("Attack|Attack" + BattleScreen.teamSprites[BattleScreen.CurrentTeamTurn].SpriteName, BattleScreen.teamSprites[BattleScreen.CurrentTeamTurn], BattleScreen.monsterSprites[BattleScreen.TargetedEnemy]));
                Game1.audioManager.PlaySelectSound();
                HandleSelectionDone();
            }
            else if (InputManager.KeyReleased(Keys.Down) || InputManager.KeyReleased(Keys.Right) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadDown) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadRight) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickDown) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickRight))
            {
                // Wraps forward: with three monsters, index 2 becomes 3, which then resets to 0.
                BattleScreen.TargetedEnemy++;
                if (BattleScreen.TargetedEnemy >= BattleScreen.monsterSprites.Count)
                    BattleScreen.TargetedEnemy = 0;
            }
            else if (InputManager.KeyReleased(Keys.Up) || InputManager.KeyReleased(Keys.Left) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadUp) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadLeft) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickUp) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickLeft))
            {   
                // Wraps backward: from 0 it jumps to Count - 1, which is 2 with three monsters.
                if(BattleScreen.TargetedEnemy == 0)
                    BattleScreen.TargetedEnemy = BattleScreen.monsterSprites.Count - 1;
                else
                    BattleScreen.TargetedEnemy--;
            }
            //back out one menu
            else if(InputManager.KeyReleased(Keys.G) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.X))
                BattleScreen.MenuStatus = BattleScreen.MenuType.Action;
        }

        /// <summary>
        /// Handles Item, Magic and Skill targeting over one ring: team members in order, then
        /// monsters in order, then back to the start. A confirmed choice is checked against the
        /// revival rule; if accepted, the move is pushed and the selection ends. A refused choice
        /// buzzes and keeps the player on this menu. G or X returns to whichever menu came before.
        /// </summary>
        private void HandleFullSelection()
        {
            //select enemy
            if (InputManager.KeyReleased(Keys.Enter) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A))
            {
                // If PrevStatus is not Item, Magic or Skill, this stays true and nothing is
                // pushed, yet the selection still completes.
                bool allowed = true;            //if selection is valid, then selected target
                Sprite target = null;
                string itemName, moveName;

                if (BattleScreen.PrevStatus == BattleScreen.MenuType.Item)
                {
                    if (targetingTeam)
                        target = BattleScreen.teamSprites[BattleScreen.TargetedTeam];
                    else
                        target = BattleScreen.monsterSprites[BattleScreen.TargetedEnemy];

                    //get info about object being used
                    itemName = BattleScreen.battleItemMenuScreen.MenuItems[BattleScreen.battleItemMenuScreen.Menu.SelectedIndex].Split('^')[0];
                    // The name is the text before the first '^' of the selected menu entry. An
                    // item with a nonzero RevivalFraction may only be used on a target whose HP is
                    // 0 or less, so a target with 25 HP is refused.
                    if (GameInfo.RevivalFraction(itemName) != 0 && target.HP > 0)
                    {
                        allowed = false;
                    }
                    else                        //only add if the item is not invalid (can't be revival item and target health above 0)
                    {
                        // The acting sprite is always the team member at CurrentTeamTurn,
                        // whichever side is targeted.
                        BattleScreen.MoveList.Push(new Tuple3<string, Sprite, Sprite>("Item|"+itemName, BattleScreen.teamSprites[BattleScreen.CurrentTeamTurn], target));

                        //get index of the item based on the selected description of the battle item menu
                        BattleScreen.actionMenuScreen.SavedItemIndex = gameRef.gamePlayScreen.GetItemIndex(itemName);
                        // The index is looked up before RemoveItem, while the item is still in the
                        // inventory.
                        gameRef.gamePlayScreen.RemoveItem(itemName);     //remove the item from the inventory
                    }
                }
                else if (BattleScreen.PrevStatus == BattleScreen.MenuType.Magic)
                {
                    if (targetingTeam)
                        target = BattleScreen.teamSprites[BattleScreen.TargetedTeam];
                    else
                        target = BattleScreen.monsterSprites[BattleScreen.TargetedEnemy];

                    // Magic names come from their menu the same way and face the same revival
                    // check, but nothing is removed from the inventory.
                    moveName = BattleScreen.battleMagicMenuScreen.MenuItems[BattleScreen.battleMagicMenuScreen.Menu.SelectedIndex].Split('^')[0];
                    if (GameInfo.RevivalFraction(moveName) != 0 && target.HP > 0)
                        allowed = false;
                    else
                        BattleScreen.MoveList.Push(new Tuple3<string, Sprite, Sprite>("Magic|" + moveName, BattleScreen.teamSprites[BattleScreen.CurrentTeamTurn], target));
                }
                else if (BattleScreen.PrevStatus == BattleScreen.MenuType.Skill)
                {
                    if (targetingTeam)
                        target = BattleScreen.teamSprites[BattleScreen.TargetedTeam];
                    else
                        target = BattleScreen.monsterSprites[BattleScreen.TargetedEnemy];

                    // Skills follow the same pattern as magic, with only the menu source and the
                    // "Skill|" prefix differing.
                    moveName = BattleScreen.battleSkillMenuScreen.MenuItems[BattleScreen.battleSkillMenuScreen.Menu.SelectedIndex].Split('^')[0];
                    if (GameInfo.RevivalFraction(moveName) != 0 && target.HP > 0)
                        allowed = false;
                    else
                        BattleScreen.MoveList.Push(new Tuple3<string, Sprite, Sprite>("Skill|"+moveName, BattleScreen.teamSprites[BattleScreen.CurrentTeamTurn], target));
                }

                //if selection valid, proceed with game
                if (allowed)
                {
                    Game1.audioManager.PlaySelectSound();
                    // Indices are reset only for accepted choices, before HandleSelectionDone
                    // runs.
                    BattleScreen.ResetIndices();
                    HandleSelectionDone();
                }
                else
                {
                    // Nothing was pushed, so the player stays on this target menu to pick again.
                    Game1.audioManager.PlayBuzzSound();
                }
            }
            else if (InputManager.KeyReleased(Keys.Left) || InputManager.KeyReleased(Keys.Up) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadLeft) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadUp) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickLeft) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickUp))
            {
                //if team targeting, loop over players
                if (targetingTeam)
                {
                    // Stepping back from the first team member crosses over to the last monster.
                    if (BattleScreen.TargetedTeam == 0)
                    {
                        targetingTeam = !targetingTeam;
                        BattleScreen.TargetedEnemy = BattleScreen.monsterSprites.Count - 1;
                    }
                    else
                        BattleScreen.TargetedTeam--;
                }
                //if enemy targeting, loop over monsters
                else
                {
                    // Stepping back from the first monster crosses over to the last team member.
                    if (BattleScreen.TargetedEnemy == 0)
                    {
                        targetingTeam = !targetingTeam;
                        BattleScreen.TargetedTeam = BattleScreen.teamSprites.Count - 1;
                    }
                    else
                        BattleScreen.TargetedEnemy--;
                }
            }
            else if (InputManager.KeyReleased(Keys.Right) || InputManager.KeyReleased(Keys.Down) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadRight) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.DPadDown) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickRight) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.LeftThumbstickDown))
            {
                //if team targeting, loop over players
                if (targetingTeam)
                {
                    // With two team members and three monsters, moving right visits team 0, team
                    // 1, enemy 0, enemy 1, enemy 2 and then team 0 again; moving left runs the
                    // same ring backward.
                    BattleScreen.TargetedTeam++;
                    if (BattleScreen.TargetedTeam >= BattleScreen.teamSprites.Count)
                    {
                        targetingTeam = !targetingTeam;
                        BattleScreen.TargetedEnemy = 0;
                    }
                }
                //if enemy targeting, loop over monsters
                else
                {
                    BattleScreen.TargetedEnemy++;
                    if (BattleScreen.TargetedEnemy >= BattleScreen.monsterSprites.Count)
                    {
                        targetingTeam = !targetingTeam;
                        BattleScreen.TargetedTeam = 0;
                    }
                }
            }
            //back out one menu
            else if(InputManager.KeyReleased(Keys.G) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.X))
            {
                // Returns to the item, magic or skill menu that led here, whereas the attack path
                // always returns to Action.
                BattleScreen.MenuStatus = BattleScreen.PrevStatus;
            }
        }

        /// <summary>
        /// Draws the pointer at the target's position minus the texture's width and height, so its
        /// bottom-right corner meets the sprite's top-left corner. For example, a sprite at (400,
        /// 300) with a 32x32 pointer gives (368, 268).
        /// </summary>
        public override void DrawMenu()
        {
            if (!targetingTeam)
            {
                try
                {
                    // If indexing throws IndexOutOfRangeException, the pointer is skipped for this
                    // frame.
                    Game1.spriteBatch.Draw(battlePointerTexture, new Vector2(BattleScreen.monsterSprites[BattleScreen.TargetedEnemy].Position.X - battlePointerTexture.Width, BattleScreen.monsterSprites[BattleScreen.TargetedEnemy].Position.Y - battlePointerTexture.Height), Color.White);
                }
                catch (IndexOutOfRangeException)
                {
                }
            }
            else
            {
                try
                {
                    Game1.spriteBatch.Draw(battlePointerTexture, new Vector2(BattleScreen.teamSprites[BattleScreen.TargetedTeam].Position.X - battlePointerTexture.Width, BattleScreen.teamSprites[BattleScreen.TargetedTeam].Position.Y - battlePointerTexture.Height), Color.White);
                }
                catch (IndexOutOfRangeException)
                {
                }
            }
        }
    }
}
