using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace test.GameComponents
{
    /// <summary>
    /// Plays the game's sounds and music. One-shot sounds are SoundEffects under Sounds\; map,
    /// battle and victory music are Songs under Music\ played one at a time through MediaPlayer.
    /// The map song is remembered so Resume can bring it back after another song was played.
    /// </summary>
    public class AudioManager
    {
        private ContentManager content;

        private SoundEffect selectSound, buzzSound, navSound, positiveSound, backSound, gotItemSound,
            equipSound, useSkillSound, gotHitSound, monsterDieSound, eventHitSound, randomEncounterSound;

        // Event sounds that may still be playing, by name, so StopEventSound can find them.
        private Dictionary<string, SoundEffectInstance> eventSounds;

        private string mapSongName;
        private Song mapSong;
        // The song last handed to MediaPlayer, whichever kind it was.
        private Song currentSong;

        public AudioManager(Game game)
        {
            content = game.Content;
            eventSounds = new Dictionary<string, SoundEffectInstance>();
        }

        public void LoadContent()
        {
            selectSound = content.Load<SoundEffect>(@"Sounds\select");
            buzzSound = content.Load<SoundEffect>(@"Sounds\buzz");
            navSound = content.Load<SoundEffect>(@"Sounds\nav");
            positiveSound = content.Load<SoundEffect>(@"Sounds\positive");
            backSound = content.Load<SoundEffect>(@"Sounds\back");
            gotItemSound = content.Load<SoundEffect>(@"Sounds\gotItem");
            equipSound = content.Load<SoundEffect>(@"Sounds\equip");
            useSkillSound = content.Load<SoundEffect>(@"Sounds\useSkill");
            gotHitSound = content.Load<SoundEffect>(@"Sounds\gotHit");
            monsterDieSound = content.Load<SoundEffect>(@"Sounds\monsterDie");
            eventHitSound = content.Load<SoundEffect>(@"Sounds\eventHit");
            randomEncounterSound = content.Load<SoundEffect>(@"Sounds\randomEncounter");
        }

        #region Sounds

        public void PlaySelectSound() { selectSound.Play(); }

        public void PlayBuzzSound() { buzzSound.Play(); }

        public void PlayNavSound() { navSound.Play(); }

        public void PlayPositiveSound() { positiveSound.Play(); }

        public void PlayBackSound() { backSound.Play(); }

        public void PlayGotItemSound() { gotItemSound.Play(); }

        public void PlayEquipSound() { equipSound.Play(); }

        public void PlayUseSkillSound() { useSkillSound.Play(); }

        public void PlayGotHitSound() { gotHitSound.Play(); }

        public void PlayMonsterDie() { monsterDieSound.Play(); }

        public void PlayEventHitSound() { eventHitSound.Play(); }

        public void PlayRandEnc() { randomEncounterSound.Play(); }

        /// <summary>
        /// Plays Sounds\name, a move's own sound; an empty name means the move has none.
        /// </summary>
        public void PlaySpecifiedSound(string name)
        {
            if (!String.IsNullOrEmpty(name))
                content.Load<SoundEffect>(@"Sounds\" + name).Play();
        }

        /// <summary>
        /// Plays Sounds\name for an event, once or looping until StopEventSound(name).
        /// </summary>
        public void PlayEventSound(string name, bool loop)
        {
            StopEventSound(name);
            SoundEffectInstance instance = content.Load<SoundEffect>(@"Sounds\" + name).CreateInstance();
            instance.IsLooped = loop;
            instance.Play();
            eventSounds[name] = instance;
        }

        public void StopEventSound(string name)
        {
            if (eventSounds.ContainsKey(name))
            {
                eventSounds[name].Stop();
                eventSounds.Remove(name);
            }
        }

        #endregion

        #region Music

        private void PlaySong(Song song)
        {
            currentSong = song;
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(song);
        }

        /// <summary>
        /// Starts Music\name as the map song.
        /// </summary>
        public void Play(string name)
        {
            mapSongName = name;
            mapSong = content.Load<Song>(@"Music\" + name);
            PlaySong(mapSong);
        }

        /// <summary>
        /// Starts the new map's song, unless it is the map song already going (playing or paused).
        /// </summary>
        public void PlayMapSwitch(string name)
        {
            if (name != mapSongName || currentSong != mapSong || MediaPlayer.State == MediaState.Stopped)
                Play(name);
        }

        public void Pause()
        {
            MediaPlayer.Pause();
        }

        /// <summary>
        /// Brings the map song back: resumed where it was paused, or restarted when another song
        /// was played since.
        /// </summary>
        public void Resume()
        {
            if (currentSong == mapSong && MediaPlayer.State == MediaState.Paused)
                MediaPlayer.Resume();
            else
                PlaySong(mapSong);
        }

        public void Stop()
        {
            MediaPlayer.Stop();
        }

        /// <summary>
        /// Pauses the map song while an event's own sound plays; the event calls Resume after.
        /// </summary>
        public void PauseFromEvent()
        {
            MediaPlayer.Pause();
        }

        /// <summary>
        /// Plays Music\name over the battle; "regular" is the usual battle theme.
        /// </summary>
        public void PlayBattle(string name)
        {
            PlaySong(content.Load<Song>(@"Music\" + name));
        }

        public void StopBattle()
        {
            MediaPlayer.Stop();
        }

        public void PlayBattleWon()
        {
            PlaySong(content.Load<Song>(@"Music\battleWon"));
        }

        public void StopBattleWon()
        {
            MediaPlayer.Stop();
        }

        #endregion
    }
}
