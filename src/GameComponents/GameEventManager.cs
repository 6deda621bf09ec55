#region File Description
//-----------------------------------------------------------------------------
// GameEventManager 
// 
// Will set up dialogue statements and perform the events following the dialogue statements
// within the queue.  Controls all events.
//-----------------------------------------------------------------------------
#endregion
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;
using test.SpriteClasses;
using test.TileEngine;
using test.GameInformation;
using XMLContentShared;
#endregion
namespace test.GameComponents
{
    /// <summary>
    /// A manager for in game events
    /// </summary>
    public class GameEventManager
    {
        #region Fields
        /// <summary>
        /// The queue is static and shared by every instance, so commands from any manager run in
        /// one shared order; the constructor replaces it with a new empty queue.
        /// </summary>
        public static Queue<string> commandQueue;
        private System.Diagnostics.Stopwatch stopWatch;
        private GameScreens.GamePlayScreen gameScreen;
        private List<AnimatedSprite> eventSpriteList;
        private List<AnimatedSprite> removeList;
        private List<string> dialogueList;
        private List<string> tempList;
        private Dictionary<string, AnimatedSprite> spriteDict;
        private int eventNum;
        private AnimatedSprite mySprite;
        private AnimatedSprite addedSprite;
        private AnimatedSprite fixedSpriteToMove;
        private Texture2D originalTexture;
        private Animation newAnimation;
        private AnimationKey originalAnimation;
        private string battleMap;
        private string[] eventComponents;
        /// <summary>
        /// Spacing in world units used for party formation slots, player back-up distance and push
        /// distance.
        /// </summary>
        const int OFFSETPOS = 30;
        /// <summary>
        /// 0 on the first frame of a dialogue command, 1 while that dialogue is still showing, so
        /// item side effects happen only once.
        /// </summary>
        private int dialogueHelper = 0;
        /// <summary>
        /// Shared by expandparty and triggeranimation as a first-frame flag, and by collapseparty
        /// as a count of members already gathered; each resets it to 0 on completion, so these
        /// commands must not be interleaved.
        /// </summary>
        private int triggerHelper = 0;
        /// <summary>
        /// -1 means no push is in progress; otherwise it holds the target coordinate on the push
        /// axis, fixed on the first frame so the target does not move with the player.
        /// </summary>
        private int playerPush = -1;
        private Game1 game;
        #endregion
        #region Initialization
        /// <summary>
        /// Initializes the class based on the game screen
        /// </summary>
        /// <param name="gameScreen">GamePlayScreen object</param>
        /// <param name="game">Game1 object</param>
        public GameEventManager(GameScreens.GamePlayScreen gameScreen, Game1 game)
        {
            this.gameScreen = gameScreen;
            eventSpriteList = new List<AnimatedSprite>();
            commandQueue = new Queue<string>();
            removeList = new List<AnimatedSprite>();
            dialogueList = new List<string>();
            spriteDict = new Dictionary<string, AnimatedSprite>();

            stopWatch = new Stopwatch();
            // The stopwatch starts stopped; Pause relies on IsRunning being false to detect the
            // first frame of a pause.
            stopWatch.Stop();
            this.game = game;

        }
        #endregion
        #region StartEvent
        /// <summary>
        /// Takes advantage of blocking calls in the queue to make calculated events happen
        /// </summary>
        /// <param name="eventCommands">Commands pertaining to the event</param>
        /// <param name="mySprite">Sprite that triggered the event</param>
        /// <param name="eventNum">Keep track of the eventNum if needed</param>
        /// <param name="battleMap">The battle map this event occurred on</param>
        public void StartEvent(string eventCommands, AnimatedSprite mySprite, int eventNum, string battleMap)
        {
            // A non-zero EventStatus marks the event scene; Update sets it back to 0 once the
            // queue runs empty.
            gameScreen.EventStatus = 1;  // enter event scene
            // Commands are separated by ':' and their fields by '|', so neither character can
            // appear inside dialogue text. An empty command string still enqueues one empty
            // command, which matches no case and so is never dequeued.
            string[] commands = eventCommands.Split(':');
            foreach (string command in commands)
                commandQueue.Enqueue(command.Trim());

            // tempList is rebuilt for each event, so collapseparty only sees the party members
            // that expandparty added in the same event.
            tempList = new List<string>();
            this.mySprite = mySprite;
            this.eventNum = eventNum;
            this.battleMap = battleMap;

        }
        #endregion
        #region Update
        /// <summary>
        /// Follows the queue commands within the eventCommands
        /// </summary>
        /// <param name="gameTime">XNA framework GameTime</param>
        public void Update(GameTime gameTime)
        {


            // if the command queue still has commands
            if (commandQueue.Count != 0)
            {
                // Each frame an event is active, the triggering sprite is kept still; it restarts
                // only after the queue empties, and only if it has a RandomArea.
                mySprite.IsAnimating = false; // stop the triggering sprite "NPC" from animating

                // dequeue the command into the eventComponents[]
                eventComponents = commandQueue.Peek().Split('|');


                // Structure: command|x|y|parameter...|...

                switch (eventComponents[0].Trim())
                {
                    // move a single sprite for the event
                    case "movesingle":
                        // movesingle moves toward the RandomDest stored on addedSprite by the last
                        // addsprite or party expansion, so an addsprite must come before it in the
                        // same command string.
                        MoveSprite(addedSprite.RandomDest, gameTime);
                        break;
                    // add a sprite based on x and y coordinates
                    case "addsprite":
                        AddSprite(eventComponents);
                        break;
                    // command that moves multiple sprites from the eventSprites list
                    case "movemultiple":
                        MoveMultiple(eventComponents, gameTime);
                        break;
                    // move the next sprite into the random destination
                    case "movenext":
                        // movenext reads its destination from the command itself, x at index 1 and
                        // y at index 2, unlike movesingle.
                        MoveSprite(new Vector2(float.Parse(eventComponents[1]), float.Parse(eventComponents[2])), gameTime);
                        break;
                    // done with the sprite (the next command if moveSprite)
                    case "movedone":
                        SingleSpriteDone(eventComponents);
                        break;
                    // show the singular dialogue portion
                    case "showdialogue":
                        ShowDialogue(eventComponents, false);
                        break;
                    // fully heals all party members
                    case "healparty":
                        HealParty();
                        break;                    
                    // show the dialogue for item 
                    case "additem":
                        ShowDialogue(eventComponents, true);
                        break;
                    case "removeitem":
                        ShowDialogue(eventComponents, true);
                        break;                  
                     // move a sprite that already exists in the game across the screen 
                    case "moveexistingsprite":
                        MoveExistingSprite(new Vector2(float.Parse(eventComponents[1]), float.Parse(eventComponents[2])), gameTime);
                        break;
                    // change the direction of an event sprite that is not fixed  
                    case "changeeventspritedirection":
                        EventSpriteChangeDirection(gameTime);
                        break;
                    // change the direction of a fixed sprite
                    case "changefixedspritedirection":
                        SpriteChangeDirection(eventComponents, gameTime);
                        break;
                    // pause the event for a given amount of seconds
                    case "pause":
                        Pause();
                        break;
                    // animates the given sprite with z-frames
                    case "triggeranimation":
                        TriggerAnimation();
                        break;
                    // expand the party as in sesame street
                    case "expandparty":
                        ExpandParty(gameTime);
                        break;
                    case "collapseparty":
                        CollapseParty();
                        break;
                    // change the direction the player is facing
                    case "changeplayerdirection":
                        PlayerChangeDirection(gameTime);
                        break;
                    // move the player to a specified position
                    case "moveplayer":
                        MovePlayer(gameTime);
                        break;
                    // if treasure sprite is hit, change texture, give the item, remove the sprite, post dialogue 
                    case "treasure":
                        ShowDialogue(eventComponents, true);
                        break;
                    // invoke shop 
                    case "shop":
                        // Shop and battle screens receive the raw component array and read their
                        // own parameters from it.
                        game.shopScreen.InvokeMenu(eventComponents);
                        gameScreen.manager.ChangeScreens(game.shopScreen);
                        // The shop command completes at once; the event continues when play
                        // returns to this screen.
                        commandQueue.Dequeue();
                        break;
                    // add a battle based on the battle contents specified in the screen objects[] layer
                    // this method is technically not an event, but coded here since it needs 
                    // the most of the same resources like mySprite
                    case "battle":
                        TriggerBattle(eventComponents);
                        break;
                    // switches the current map based on the int mapIndex
                    case "switchmap":
                        GameScreens.GamePlayScreen.screenFader.FadeMeIn();
                        // The map index is at index 1; the fade-in is requested before the switch
                        // so the new map appears through the fader.
                        game.gamePlayScreen.SwitchMapIndex(int.Parse(eventComponents[1]), true);
                        commandQueue.Dequeue();
                        break;
                    // places the player at the specified position
                    case "placeplayer":
                        PlacePlayer(gameTime);
                        break;
                    case "removesprite":
                        RemoveSprite(eventComponents);
                        break;
                    case "playeventmusic":
                        StartEventMusic(eventComponents);
                        break;
                    case "stopeventmusic":
                        StopEventMusic(eventComponents);
                        break;
                    case "eventremove":
                        RemoveEvent(eventComponents);
                        break;
                    case "pushdown":
                        PushPlayer(eventComponents);
                        break;
                    case "pushup":
                        PushPlayer(eventComponents);
                        break;
                    case "pushright":
                        PushPlayer(eventComponents);
                        break;
                    case "pushleft":
                        PushPlayer(eventComponents);
                        break;
                    // move a player from party to inactive area
                    case "movetoinactive":
                        PlayerToInactive(eventComponents);
                        break;
                    // move a player from inactive to reserve
                    case "movetoreserve":
                        InactiveToReserve(eventComponents);
                        break;
                    case "movefixedsprite":
                        MoveFixedSprite(eventComponents, gameTime);
                        break;
                    // move a player from inactive to active party
                    case "inactivetoactive":
                        InactiveToActive(eventComponents);
                        break;
                    case "clearportalstack":
                        ClearPortalStack();
                        break;
                    case "endgame":
                        EndGame();
                        break;
                    case "removeeventsprite":
                        RemoveEventSprite(eventComponents);
                        break;
                    case "eventhitsound":
                        Game1.audioManager.PlayEventHitSound();
                        commandQueue.Dequeue();
                        break;                    
                }
            }
            // if no longer animates, set the IsAnimating flag to false to be safe
            else
            {
                // if sprite was an event sprite set it to animate
                if (!mySprite.RandomArea.Equals(Vector2.Zero))
                    mySprite.IsAnimating = true;

                gameScreen.EventStatus = 0;  // exit the event scene
                removeList.Clear();
                
                // Events with Repeatable 0 run once: their slot is set to null so they cannot
                // trigger again. A removed slot is skipped by the null check.
                if(GameScreens.GamePlayScreen.eventList[eventNum] != null)
                {
                    if(GameScreens.GamePlayScreen.eventList[eventNum].Repeatable == 0)   // once
                        GameScreens.GamePlayScreen.eventList[eventNum] = null;
                }

            }
        }
        /// <summary>
        /// Heals the entire party
        /// </summary>
        private void HealParty()
        {
            foreach (KeyValuePair<string, Player> p in game.gameInfo.Party)
            {
                // Both the active party and the reserve are restored to full HP and MP; inactive
                // members are left unchanged.
                p.Value.HP = p.Value.MaxHP;
                p.Value.MP = p.Value.MaxMP;
            }

            foreach (KeyValuePair<string, Player> r in game.gameInfo.Reserve)
            {
                r.Value.HP = r.Value.MaxHP;
                r.Value.MP = r.Value.MaxMP;
            }
            Game1.audioManager.PlayPositiveSound();
            commandQueue.Dequeue();
        }
        /// <summary>
        /// Ends the game
        /// </summary>
        private void EndGame()
        {
            // The fader is armed on the first frame; the command stays queued until
            // TransitionValue reaches 255, then the end screen takes over.
            if(!GameScreens.GamePlayScreen.screenFader.IsFadeScreen)
                GameScreens.GamePlayScreen.screenFader.IsFadeScreen = true;

            if (GameScreens.GamePlayScreen.screenFader.TransitionValue >= 255)
            {
                GameScreens.EndOfGameScreen.screenFader.FadeMeIn();
                gameScreen.manager.ChangeScreens(game.endOfGameScreen);
                // After dequeuing, the screen's event queue is cleared too, so no later command of
                // this event runs.
                commandQueue.Dequeue();
                game.gamePlayScreen.ClearEventQueue();
                removeList.Clear();
            }
            

        }
        /// <summary>
        /// Clears the user's portal control stack
        /// </summary>
        private void ClearPortalStack()
        {
            gameScreen.clearStack();
            commandQueue.Dequeue();
        }
        /// <summary>
        /// Reset event number of the event queue
        /// </summary>
        public void ResetEventNum()
        {
            eventNum = 0;
        }
        /// <summary>
        /// Take a player from the party to the inactive zone
        /// </summary>
        /// <param name="eventComponents">components of the event</param>
        private void PlayerToInactive(string[] eventComponents)
        {
            Player playerToMove = null;
            Player reservePlayertoMove = null;

            // search the party
            foreach (KeyValuePair<string, Player> p in game.gameInfo.Party)
            {
                // The name at index 1 is compared case-sensitively with each party member's Name.
                if (p.Value.Name.Equals(eventComponents[1]))
                {
                    playerToMove = game.gameInfo.Party[p.Value.Name];
                    break;
                }
            }
            // if found, move player from party to inactive
            if (playerToMove != null)
            {
                // Party and reserve are both searched, so a member found in either one ends up in
                // Inactive. Inactive.Add throws if that name is already a key there.
                game.gameInfo.Party.Remove(playerToMove.Name);
                game.gameInfo.Inactive.Add(playerToMove.Name, playerToMove);
            }

            // search the reserve
            foreach (KeyValuePair<string, Player> r in game.gameInfo.Reserve)
            {
                if (r.Value.Name.Equals(eventComponents[1]))
                {
                    reservePlayertoMove = game.gameInfo.Reserve[r.Value.Name];
                    break;
                }
            }
            // if found, move player from reserve to inactive
            if (reservePlayertoMove != null)
            {
                game.gameInfo.Reserve.Remove(reservePlayertoMove.Name);
                game.gameInfo.Inactive.Add(reservePlayertoMove.Name, reservePlayertoMove);
            }

            commandQueue.Dequeue();
        }
        /// <summary>
        /// Take a player from the inactive zone to the active party
        /// </summary>
        /// <param name="eventComponents">components of the event</param>
        private void InactiveToActive(string[] eventComponents)
        {
            Player playerToMove = null;

            foreach (KeyValuePair<string, Player> r in game.gameInfo.Inactive)
            {
                if (r.Value.Name.Equals(eventComponents[1]))
                {
                    playerToMove = game.gameInfo.Inactive[r.Value.Name];
                    break;
                }
            }
            if (playerToMove != null)
            {
                game.gameInfo.Inactive.Remove(playerToMove.Name);
                // A name that is not in Inactive is ignored, but the command is still dequeued.
                // Party.Add throws on a duplicate name.
                game.gameInfo.Party.Add(playerToMove.Name, playerToMove);
            }
            commandQueue.Dequeue();

        }
        /// <summary>
        /// Take a player from the inactive zone to the reserve 
        /// </summary>
        /// <param name="eventComponents">components of the event</param>
        private void InactiveToReserve(string[] eventComponents)
        {
            Player playerToMove = null;

            foreach (KeyValuePair<string, Player> r in game.gameInfo.Inactive)
            {
                if (r.Value.Name.Equals(eventComponents[1]))
                {
                    playerToMove = game.gameInfo.Inactive[r.Value.Name];
                    break;
                }
            }
            if (playerToMove != null)
            {
                game.gameInfo.Inactive.Remove(playerToMove.Name);
                game.gameInfo.Reserve.Add(playerToMove.Name, playerToMove);
            }
            commandQueue.Dequeue();
        }
        /// <summary>
        /// Pushes the player in the corresponding direction
        /// </summary>
        /// <param name="eventComponents">components of the event</param>
        private void PushPlayer(string[] eventComponents)
        {
            string pushCommand = eventComponents[0];
            // animationLock stays 1 until the push finishes.
            gameScreen.animationLock = 1;

            if (playerPush == -1)
            {
                if (pushCommand.Equals("pushup"))
                    playerPush = (int)gameScreen.playerSprite.RealPosition.Y - OFFSETPOS - 15;
                else if (pushCommand.Equals("pushdown"))
                    playerPush = (int)gameScreen.playerSprite.RealPosition.Y + OFFSETPOS + 15;
                else if (pushCommand.Equals("pushleft"))
                    playerPush = (int)gameScreen.playerSprite.RealPosition.X - OFFSETPOS - 10;
                else if (pushCommand.Equals("pushright"))
                    playerPush = (int)gameScreen.playerSprite.RealPosition.X + OFFSETPOS + 10;
            }

            if (pushCommand.Equals("pushup") || pushCommand.Equals("pushdown"))
            {
                // Move returns true once the target is reached. Until then the command stays
                // queued and is retried each frame.
                if (gameScreen.playerSprite.Move(new Vector2(gameScreen.playerSprite.RealPosition.X, playerPush)))
                {
                    gameScreen.playerSprite.IsAnimating = false;
                    gameScreen.animationLock = 0;
                    playerPush = -1;
                    commandQueue.Dequeue();
                }

            }
            else if (pushCommand.Equals("pushleft") || pushCommand.Equals("pushright"))
            {
                if (gameScreen.playerSprite.Move(new Vector2(playerPush, gameScreen.playerSprite.RealPosition.Y)))
                {
                    gameScreen.playerSprite.IsAnimating = false;
                    gameScreen.animationLock = 0;
                    playerPush = -1;
                    commandQueue.Dequeue();
                }

            }
            // Runs every frame of the push, so other sprites follow the camera as the player
            // moves.
            gameScreen.UpdateAllSpritePositions();
        }
        /// <summary>
        /// Remove a sprite from the gamePlayScreens currentEventSprites list and a specific eventIndex
        /// </summary>
        /// <param name="eventComponents">components of the event</param>
        private void RemoveEvent(string[] eventComponents)
        {
            // specified level
            GameScreens.GamePlayScreen.eventList[int.Parse(eventComponents[1])] = null;
            commandQueue.Dequeue();
        }
        /// <summary>
        /// Starts the event music
        /// </summary>
        /// <param name="eventComponents">components of the event</param>
        private void StartEventMusic(string[] eventComponents)
        {
            // Background music is paused first; stopeventmusic with a "true" third field resumes
            // it.
            Game1.audioManager.PauseFromEvent();
            // to loop or not to loop
            if (eventComponents[2].Equals("true"))
                Game1.audioManager.PlayEventSound(eventComponents[1], true);
            else
                Game1.audioManager.PlayEventSound(eventComponents[1], false);
            commandQueue.Dequeue();
        }
        /// <summary>
        /// Stops the event music
        /// </summary>
        /// <param name="eventComponents">components of the event</param>
        private void StopEventMusic(string[] eventComponents)
        {
            Game1.audioManager.StopEventSound(eventComponents[1]);
            if (eventComponents[2].Equals("true"))
                Game1.audioManager.Resume();
            commandQueue.Dequeue();
        }
        /// <summary>
        /// Triggers a battle event by loading on the battle map
        /// </summary>
        /// <param name="eventComponents">components of the event</param>
        private void TriggerBattle(string[] eventComponents)
        {
            int result = 0;
            // if the battle screen is a random battle
            if (eventNum != GameScreens.GamePlayScreen.RANDOM_BATTLE_EVENT)
            {
                result = game.gamePlayScreen.BattleTransition(false);
                // if battle has been set up in battleScreen
                if (result == 1)
                {
                    game.battleScreen.InvokeMenu(eventComponents, battleMap);
                    gameScreen.manager.ChangeScreens(game.battleScreen);
                    commandQueue.Dequeue();
                }
            }
            else
            {
                game.battleScreen.InvokeMenu(eventComponents, battleMap);
                gameScreen.manager.ChangeScreens(game.battleScreen);
                commandQueue.Dequeue();
            }

        }
        /// <summary>
        /// Expands the party including what is in the reserve area
        /// </summary>
        /// <param name="gameTime">XNA framework GameTime</param>
        private void ExpandParty(GameTime gameTime)
        {
            // not in article
            // require player to step back for cleaner animation effect
            if (mySprite.SpriteName != gameScreen.playerSprite.SpriteName && eventComponents[1] == "true")
            {
                // if player has not backed up, back it up
                if (!gameScreen.playerSprite.Move(new Vector2(mySprite.RealPosition.X, mySprite.RealPosition.Y + OFFSETPOS)))
                {

                }
                // if player has backed up
                else
                {
                    // position player and mySprite NPC in a more convient position as seen in article
                    gameScreen.playerSprite.CurrentAnimation = AnimationKey.Up;
                    mySprite.CurrentAnimation = AnimationKey.Down;
                    ExpandPartyHelper(gameTime);

                }
            }
            else
            {
                ExpandPartyHelper(gameTime);
            }

        }  
        /// <summary>
        /// Helper method to Expand party that outputs behavior as seen in the article
        /// </summary>
        /// <param name="gameTime">XNA framework GameTime</param>
        private void ExpandPartyHelper(GameTime gameTime)
        {
            if (triggerHelper == 0)
            {
                // list of positions for the party members to go to
                List<Vector2> temp = new List<Vector2>();

                // load the party into a list
                foreach (KeyValuePair<string, Player> p in game.gameInfo.Party)
                {
                    // Party and reserve keys are listed in order. Their count must not exceed the
                    // four formation slots below, or temp[i] throws.
                    tempList.Add(p.Key);
                }
                // load the reserve into a list
                foreach (KeyValuePair<string, Player> p in game.gameInfo.Reserve)
                {
                    tempList.Add(p.Key);
                }
                // remove the default player
                tempList.Remove("Alan");


                // based on what direction player is facing
                // attach the sprites based on position
                if (gameScreen.playerSprite.CurrentAnimation == AnimationKey.Down)
                {
                    temp.Add(new Vector2(gameScreen.playerSprite.RealPosition.X - OFFSETPOS, gameScreen.playerSprite.RealPosition.Y - OFFSETPOS));
                    temp.Add(new Vector2(gameScreen.playerSprite.RealPosition.X + OFFSETPOS, gameScreen.playerSprite.RealPosition.Y - OFFSETPOS));
                    temp.Add(new Vector2(gameScreen.playerSprite.RealPosition.X - OFFSETPOS, gameScreen.playerSprite.RealPosition.Y - OFFSETPOS * 3));
                    temp.Add(new Vector2(gameScreen.playerSprite.RealPosition.X + OFFSETPOS, gameScreen.playerSprite.RealPosition.Y - OFFSETPOS * 3));

                }
                else if (gameScreen.playerSprite.CurrentAnimation == AnimationKey.Up)
                {
                    temp.Add(new Vector2(gameScreen.playerSprite.RealPosition.X - OFFSETPOS, gameScreen.playerSprite.RealPosition.Y + OFFSETPOS));
                    temp.Add(new Vector2(gameScreen.playerSprite.RealPosition.X + OFFSETPOS, gameScreen.playerSprite.RealPosition.Y + OFFSETPOS));
                    temp.Add(new Vector2(gameScreen.playerSprite.RealPosition.X - OFFSETPOS, gameScreen.playerSprite.RealPosition.Y + OFFSETPOS * 2));
                    temp.Add(new Vector2(gameScreen.playerSprite.RealPosition.X + OFFSETPOS, gameScreen.playerSprite.RealPosition.Y + OFFSETPOS * 2));

                }
                else if (gameScreen.playerSprite.CurrentAnimation == AnimationKey.Right)
                {
                    temp.Add(new Vector2(gameScreen.playerSprite.RealPosition.X - OFFSETPOS, gameScreen.playerSprite.RealPosition.Y - OFFSETPOS));
                    temp.Add(new Vector2(gameScreen.playerSprite.RealPosition.X - OFFSETPOS, gameScreen.playerSprite.RealPosition.Y + OFFSETPOS));
                    temp.Add(new Vector2(gameScreen.playerSprite.RealPosition.X - OFFSETPOS, gameScreen.playerSprite.RealPosition.Y + OFFSETPOS * 2));
                    temp.Add(new Vector2(gameScreen.playerSprite.RealPosition.X + OFFSETPOS, gameScreen.playerSprite.RealPosition.Y + OFFSETPOS * 2));

                }
                else if (gameScreen.playerSprite.CurrentAnimation == AnimationKey.Left)
                {
                    temp.Add(new Vector2(gameScreen.playerSprite.RealPosition.X + OFFSETPOS, gameScreen.playerSprite.RealPosition.Y - OFFSETPOS));
                    temp.Add(new Vector2(gameScreen.playerSprite.RealPosition.X + OFFSETPOS, gameScreen.playerSprite.RealPosition.Y + OFFSETPOS));
                    temp.Add(new Vector2(gameScreen.playerSprite.RealPosition.X - OFFSETPOS, gameScreen.playerSprite.RealPosition.Y + OFFSETPOS * 2));
                    temp.Add(new Vector2(gameScreen.playerSprite.RealPosition.X + OFFSETPOS, gameScreen.playerSprite.RealPosition.Y + OFFSETPOS * 2));

                }



                for (int i = 0; i < tempList.Count; i++)
                {
                    // Each companion spawns on the player and walks out to its slot. Its dialogue
                    // comes from field i + 2, so the command needs one dialogue field per
                    // companion after field 1.
                    addedSprite = gameScreen.AddSprite(tempList[i], gameScreen.playerSprite.RealPosition);
                    addedSprite.RandomDest = temp[i];
                    addedSprite.Dialogue = eventComponents[i + 2];
                    // The keys "partymember0", "partymember1" and so on are what collapseparty
                    // looks up to walk the same sprites back.
                    if (!spriteDict.ContainsKey("partymember" + i))
                        spriteDict.Add("partymember" + i, addedSprite);
                    else
                        spriteDict["partymember" + i] = addedSprite;
                    
                    addedSprite.IsAnimating = true;
                    eventSpriteList.Add(addedSprite);
                }

            }
            // Set after the spawn block, so later frames only advance movement and never spawn
            // again.
            triggerHelper = 1;
            foreach (AnimatedSprite s in eventSpriteList)
            {
                s.Position = s.RealPosition - Session.Camera.Position;
                s.Update(gameTime);

                // when the sprite is some distance away from the middle, add it to the game and the sprite list
                if (s.Move(s.RandomDest))
                {
                    // Arrived companions join the map's sprite list. They are removed from
                    // eventSpriteList after the loop, because a list cannot change while it is
                    // being enumerated.
                    GameScreens.GamePlayScreen.spriteList.Add(s);
                    removeList.Add(s);
                    // start facing player's direction
                    s.CurrentAnimation = gameScreen.playerSprite.CurrentAnimation;
                    s.IsAnimating = false;


                }
                else
                {

                }

            }
            // must clear the event sprite list from the sprites added to gameScreen.spriteList
            foreach (AnimatedSprite s in removeList)
            {
                eventSpriteList.Remove(s);
            }
            // finished text displaying and setting up for sprites
            if (eventSpriteList.Count == 0)
            {
                commandQueue.Dequeue();
                removeList.Clear();
                triggerHelper = 0;
            }
        }
        private void CollapseParty()
        {
            // Each member walks back to the player, and is removed from the map and the dictionary
            // on arrival. triggerHelper counts arrivals across frames.
            for (int i = 0; i < tempList.Count; i++ )
            {
                if(spriteDict.ContainsKey("partymember" + i))
                {
                    if(spriteDict["partymember" + i].Move(gameScreen.playerSprite.RealPosition))
                    {
                        GameScreens.GamePlayScreen.spriteList.Remove(spriteDict["partymember" + i]);
                        spriteDict.Remove("partymember" + i);
                        triggerHelper++;
                    }
                }
            }

            // Finishes once every spawned member has arrived. The count relies on every entry in
            // tempList having a matching dictionary key.
            if (triggerHelper == tempList.Count)
            {
                triggerHelper = 0;
                commandQueue.Dequeue();
            }
            
        }
        /// <summary>
        /// Animate the sprite in the level with the trigger animation
        /// </summary>
        private void TriggerAnimation()
        {
            // If no event sprite has the name in field 1, nothing happens and the command stays
            // queued.
            if (spriteDict.TryGetValue(eventComponents[1], out addedSprite))
            {

                // the trigger animation replaces the current one, so store the older one
                if (triggerHelper == 0)
                {
                    // The texture and facing are saved once, on the first frame, so they can be
                    // restored after the single play-through.
                    originalTexture = addedSprite.Texture;
                    originalAnimation = addedSprite.CurrentAnimation;
                    // add new animation
                    addedSprite.Texture = gameScreen.Game.Content.Load<Texture2D>(@"Sprites\" + eventComponents[2]);
                    // The Trigger animation is appended to the sprite's animation list. Its index
                    // must equal AnimationKey.Trigger for the frame lookup below to find it.
                    newAnimation = new Animation(10, 53, 50, 0, 0);
                    addedSprite.Animation.Add(newAnimation);
                    addedSprite.IsAnimating = true;
                    addedSprite.CurrentAnimation = AnimationKey.Trigger;
                }
                triggerHelper = 1;
                

                // Finishes when the last frame is reached, then puts back the saved texture and
                // facing.
                if (addedSprite.Animation[(int)AnimationKey.Trigger].CurrentFrame == addedSprite.Animation[(int)AnimationKey.Trigger].FrameCount - 1 )
                {
                    addedSprite.Animation.Remove(newAnimation);
                    addedSprite.Texture = originalTexture;
                    addedSprite.CurrentAnimation = originalAnimation;
                    triggerHelper = 0;
                    newAnimation = null;
                    addedSprite.IsAnimating = false;

                    commandQueue.Dequeue();
                }

            }
        }
        /// <summary>
        /// Pause the the user for a certain amount of seconds
        /// </summary>
        private void Pause()
        {
            // if time has not started going, start it
            if (!stopWatch.IsRunning)
            {
                stopWatch.Start();
            }
            // if pause time has been specified
            else if (stopWatch.ElapsedMilliseconds / 1000f >= float.Parse(eventComponents[1]))
            {
                commandQueue.Dequeue();
                // Reset stops the watch as well, so the next pause starts from zero.
                stopWatch.Reset();
            }

        }
        /// <summary>
        /// Changes the direction of the event sprite
        /// </summary>
        /// <param name="gameTime">XNA framework GameTime</param>
        private void EventSpriteChangeDirection(GameTime gameTime)
        {
            // Field 1 holds the direction and field 2 the sprite key. An unknown key leaves the
            // command queued. An unknown direction keeps the current facing but still completes.
            if (spriteDict.TryGetValue(eventComponents[2], out addedSprite))
            {

                switch (eventComponents[1])
                {
                    
                    case "Left":
                        addedSprite.CurrentAnimation = AnimationKey.Left;
                        break;
                    case "Right":
                        addedSprite.CurrentAnimation = AnimationKey.Right;
                        break;
                    case "Up":
                        addedSprite.CurrentAnimation = AnimationKey.Up;
                        break;
                    case "Down":
                        addedSprite.CurrentAnimation = AnimationKey.Down;
                        break;

                }
                addedSprite.Update(gameTime);
                commandQueue.Dequeue();
            }


        }
        /// <summary>
        /// Move a fixed sprite to the position
        /// </summary>
        /// <param name="command">components of the event</param>
        /// <param name="gameTime">XNA framework GameTime</param>
        private void MoveFixedSprite(string[] command, GameTime gameTime)
        {
            // Fields 4 and 5 hold the destination. On the first frame the sprite is only found by
            // fields 1 to 3; it starts moving on the next frame.
            Vector2 dest = new Vector2(int.Parse(command[4]), int.Parse(command[5]));
            if (fixedSpriteToMove != null)
            {
                fixedSpriteToMove.Position = fixedSpriteToMove.RealPosition - Session.Camera.Position;
                fixedSpriteToMove.Update(gameTime);
                if (fixedSpriteToMove.Move(dest))
                {
                    fixedSpriteToMove.IsAnimating = false;
                    fixedSpriteToMove = null;
                    commandQueue.Dequeue();
                }
                else
                {
                    fixedSpriteToMove.IsAnimating = true;
                }
            }
            else
            {
                // Underscores in the name stand for spaces, because the name field is written
                // without spaces. If the search finds nothing, the command retries the search
                // every frame.
                fixedSpriteToMove = game.gamePlayScreen.SearchSprite(command[1].Replace("_", " "), new Vector2(int.Parse(command[2]), int.Parse(command[3])),game.gamePlayScreen.CurrentMapIndex);
            }

        }       
        /// <summary>
        /// Change the direction of a fixed sprite on the map
        /// </summary>
        /// <param name="command">components of the event</param>
        /// <param name="gameTime">XNA framework GameTime</param>
        private void SpriteChangeDirection(string[] command, GameTime gameTime)
        {
            AnimatedSprite spriteToTurn = game.gamePlayScreen.SearchSprite(command[1].Replace("_", " "), new Vector2(int.Parse(command[2]), int.Parse(command[3])),game.gamePlayScreen.CurrentMapIndex);
            // Any unrecognised direction, like "Original", restores the sprite's original facing.
            switch (command[4])
            {
                case "Left":
                    spriteToTurn.CurrentAnimation = AnimationKey.Left;
                    break;
                case "Right":
                    spriteToTurn.CurrentAnimation = AnimationKey.Right;
                    break;
                case "Up":
                    spriteToTurn.CurrentAnimation = AnimationKey.Up;
                    break;
                case "Down":
                    spriteToTurn.CurrentAnimation = AnimationKey.Down;
                    break;
                case "Original":
                    spriteToTurn.CurrentAnimation = spriteToTurn.OriginalAnimation;
                    break;
                default:
                    spriteToTurn.CurrentAnimation = spriteToTurn.OriginalAnimation;
                    break;
              
            }
            commandQueue.Dequeue();

        }
        /// <summary>
        /// Change the users direction that he/she is facing
        /// </summary>
        /// <param name="gameTime">XNA framework GameTime</param>
        private void PlayerChangeDirection(GameTime gameTime)
        {
            // Player directions are lowercase, unlike the capitalised names used for sprites. An
            // unmatched value leaves the facing unchanged.
            switch (eventComponents[1])
            {
                case "left":
                    gameScreen.playerSprite.CurrentAnimation = AnimationKey.Left;
                    break;
                case "right":
                    gameScreen.playerSprite.CurrentAnimation = AnimationKey.Right;
                    break;
                case "up":
                    gameScreen.playerSprite.CurrentAnimation = AnimationKey.Up;
                    break;
                case "down":
                    gameScreen.playerSprite.CurrentAnimation = AnimationKey.Down;
                    break;
            }
            commandQueue.Dequeue();
        }
        /// <summary>
        /// Show the dialogue passed by the parameters
        /// </summary>
        /// <param name="command">The command components that will be sent to the splitString method</param>
        /// <param name="itemDialogue">if the parameters are in the form "Rowan" "Video Game", this boolean should be true</param>
        private void ShowDialogue(string[] command, bool itemDialogue)
        {
            // if method is a item handling method
            if (dialogueHelper == 0)
            {
                // The item is added or removed once, on the first frame. The message then replaces
                // field 1 of the shared array, so later frames show the message and do not repeat
                // the change.
                if (command[0] == "additem")
                {
                    Game1.audioManager.PlayGotItemSound();
                    gameScreen.AddItem(command[1]);
                    command[1] = "Acquired " + command[1] + ".";
                }
                else if (command[0] == "removeitem")
                {
                    gameScreen.RemoveItem(command[1]);
                    command[1] = command[1] + " was removed from inventory.";
                }
                else if (command[0] == "treasure")
                {
                    Game1.audioManager.PlayGotItemSound();
                    string itemAcquired = mySprite.SpriteName.Replace("treasure", "");
                    gameScreen.AddItem(itemAcquired);
                    // For a treasure, the item name is the sprite name with "treasure" removed,
                    // and the array is replaced by a two-field message.
                    command = new string[] { command[0], "Found " + itemAcquired + "." };
                    mySprite.Texture = gameScreen.Game.Content.Load<Texture2D>(@"Sprites\treasureOpen");
                }

            }
            // The dialogue keeps being called each frame until the player has read through
            // DialogueList.
            GameScreens.GamePlayScreen.gameDialogue.ShowEventDialogue(command, dialogueHelper, itemDialogue);
            dialogueHelper = 1;
            // when sprite is done with dialogue, loop back to origin method
            if (GameScreens.GamePlayScreen.gameDialogue.DialogueList.Count == 0)
            {   
                // remove the treasure sprite if done with dialogue
                if (command[0] == "treasure")
                {
                    // remove sprite from map
                    game.gamePlayScreen.RemoveSprite(mySprite, false,game.gamePlayScreen.CurrentMapIndex);
                }
                commandQueue.Dequeue();
                dialogueHelper = 0;
            }
        }
        /// <summary>
        /// Removes a sprite if the event is a fixed sprite.
        /// </summary>
        /// <param name="command">components of the event</param>
        private void RemoveSprite(string[] command)
        {
            AnimatedSprite spriteToRemove = game.gamePlayScreen.SearchSprite(command[1].Replace("_", " "), new Vector2(int.Parse(command[2]), int.Parse(command[3])),
                game.gamePlayScreen.CurrentMapIndex);

            game.gamePlayScreen.RemoveSprite(spriteToRemove, false,game.gamePlayScreen.CurrentMapIndex);
            commandQueue.Dequeue();
        }
        /// <summary>
        /// Removes a sprite if it is an event sprite 
        /// </summary>
        /// <param name="command"></param>
        private void RemoveEventSprite(string[] command)
        {
            game.gamePlayScreen.RemoveEventSprite(command[1], command[2], command[3]);

            commandQueue.Dequeue();
        }
        /// <summary>
        ///  Adds a sprite of type x to the eventSprite list
        /// </summary>
        /// <param name="command">command to add a sprite</param>
        private void AddSprite(string[] command) // "x i j" x is the desired sprite type
        {
            int x, y;
            // Edge keywords place the sprite 64 units outside the visible camera area, so it walks
            // in from off-screen.
            int OFFSET = 64;
            if (command[2].Equals("LEFT_EDGE"))
                x = (int)Session.Camera.Position.X - OFFSET;
            else if (command[2].Equals("RIGHT_EDGE"))
                x = (int)Session.Camera.Position.X + Engine.ViewportWidth + OFFSET;
            else
                x = int.Parse(command[2]);

            if (command[3].Equals("TOP_EDGE"))
                y = (int)Session.Camera.Position.Y - OFFSET;
            else if (command[3].Equals("BOTTOM_EDGE"))
                y = (int)Session.Camera.Position.Y + Engine.ViewportHeight + OFFSET;
            else
                y = int.Parse(command[3]);

            addedSprite = gameScreen.AddSprite(command[1], new Vector2(x, y));
            // Fields 4 and 5 hold the walk destination and field 6 the key, which replaces any
            // existing sprite with the same key. Field 7 holds the sprite's dialogue.
            addedSprite.RandomDest = new Vector2(float.Parse(command[4]), float.Parse(command[5]));

            if (!spriteDict.ContainsKey(command[6]))
                spriteDict.Add(command[6], addedSprite);
            else
                spriteDict[command[6]] = addedSprite;

            addedSprite.Dialogue = command[7];
            addedSprite.IsAnimating = true;
            eventSpriteList.Add(addedSprite);
            commandQueue.Dequeue();
        }
        /// <summary>
        /// Method to move multiple sprite within the eventSpriteList
        /// </summary>
        /// <param name="command">command to move multiple</param>
        /// <param name="gameTime">XNA framework GameTime</param>
        private void MoveMultiple(string[] command, GameTime gameTime)
        {
            foreach (AnimatedSprite s in eventSpriteList)
            {
                s.Position = s.RealPosition - Session.Camera.Position;
                s.Update(gameTime);

                // when the sprite is some distance away from the middle, add it to the game and the sprite list
                if (s.Move(s.RandomDest))
                {
                    s.IsAnimating = false;
                    // Resetting to frame 0 makes a stopped sprite show its standing pose, not a
                    // mid-step frame.
                    s.Animation[(int)s.CurrentAnimation].CurrentFrame = 0;
                    game.gamePlayScreen.AddEventSprite(s);
                    removeList.Add(s);
                }
                else
                    s.IsAnimating = true; ;

            }
            // must clear the event sprite list from the sprites added to gameScreen.spriteList
            foreach (AnimatedSprite s in removeList)
            {
                eventSpriteList.Remove(s);
            }
            // finished text displaying and setting up for sprites
            if (eventSpriteList.Count == 0)
            {
                removeList.Clear();
                commandQueue.Dequeue();
            }
        }
        /// <summary>
        /// Move a single sprite through the game world to a desired destination
        /// </summary>
        /// <param name="dest">Destination to move to</param>
        /// <param name="gameTime">XNA framework GameTime</param>
        private void MoveSprite(Vector2 dest, GameTime gameTime)
        {
            addedSprite.Position = addedSprite.RealPosition - Session.Camera.Position;
            addedSprite.Update(gameTime);
            if (addedSprite.Move(dest))
            {
                addedSprite.IsAnimating = false;
                commandQueue.Dequeue();
            }
            else
                addedSprite.IsAnimating = true;
        }
        /// <summary>
        /// Moves the player through the game world with animations to a desired destination
        /// </summary>
        /// <param name="gameTime"></param>
        private void MovePlayer(GameTime gameTime)
        {
            gameScreen.animationLock = 1;
            // The destination comes from fields 1 and 2. Player input stays locked until the
            // player arrives.
            if (gameScreen.playerSprite.Move(new Vector2(float.Parse(eventComponents[1]),float.Parse(eventComponents[2]))))
            {
                gameScreen.playerSprite.IsAnimating = false;
                gameScreen.animationLock = 0;
                commandQueue.Dequeue();

            }


        }
        /// <summary>
        /// Place the player at a specific point nearly immediately
        /// </summary>
        /// <param name="gameTime"></param>
        private void PlacePlayer(GameTime gameTime)
        {
            gameScreen.playerSprite.RealPosition = new Vector2(float.Parse(eventComponents[1]), float.Parse(eventComponents[2]));
            // The camera is centred on the new position before the screen position is recomputed
            // from it.
            Session.Camera.Position.X = gameScreen.playerSprite.RealPosition.X - Engine.ViewportWidth / 2;
            Session.Camera.Position.Y = gameScreen.playerSprite.RealPosition.Y - Engine.ViewportHeight / 2;
            Session.Camera.LockCamera();
            gameScreen.playerSprite.Position = gameScreen.playerSprite.RealPosition - Session.Camera.Position;
            commandQueue.Dequeue();
        }
        /// <summary>
        /// Moves a sprite that already exists in the game
        /// </summary>
        /// <param name="dest"></param>
        /// <param name="gameTime"></param>
        private void MoveExistingSprite(Vector2 dest, GameTime gameTime)
        {
            // Field 3 is the dictionary key; fields 1 and 2 hold the destination. An unknown key
            // leaves the command queued.
            if (spriteDict.TryGetValue(eventComponents[3], out addedSprite))
            {
                addedSprite.Position = addedSprite.RealPosition - Session.Camera.Position;
                addedSprite.Update(gameTime);
                if (addedSprite.Move(dest))
                {
                    addedSprite.IsAnimating = false;
                    commandQueue.Dequeue();
                }
                else
                {
                    addedSprite.IsAnimating = true;
                }
            }
        }
        /// <summary>
        /// Done with the sprite, set the sprites dialogue and remove it from the eventSpriteList
        /// </summary>
        /// <param name="command"></param>
        private void SingleSpriteDone(string[] command)
        {
            // The command is dequeued first, so the following lines run on the sprite that the
            // preceding movesingle moved; addedSprite must already be set by an earlier addsprite
            // or the call throws.
            commandQueue.Dequeue();
            addedSprite.Dialogue = command[1];
            game.gamePlayScreen.AddEventSprite(addedSprite);
            // Clear rather than Remove: a single-sprite sequence assumes it is the only pending
            // event sprite, so any other sprite still waiting in eventSpriteList is dropped and no
            // longer drawn.
            eventSpriteList.Clear();

        }

        /// <summary>
        /// Also drops removeList, so a half-finished expansion or multi-sprite move leaves no stale
        /// entries behind.
        /// </summary>
        public void ClearQueue()
        {
            commandQueue.Clear();
            removeList.Clear();
        }
        #endregion
        #region Draw
        /// <summary>
        /// Draw the event relevant sprites onto the screen
        /// </summary>
        /// <param name="gameTime">XNA framework GameTime</param>
        public void Draw(GameTime gameTime)
        {
            foreach (AnimatedSprite s in eventSpriteList)
            {
                s.Draw(gameTime);
            }
        }
        #endregion
    }
}
