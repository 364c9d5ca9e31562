using System;
using System.Collections.Generic;
using System.IO;
using System.Media;

namespace GardeMex
{
    /// <summary>
    /// Plays the instrument's sounds: each event plays "&lt;event&gt;.wav" from
    /// PathManager.SoundPath (e.g. Startup.wav, EndProtocol.wav). An event without its file
    /// plays nothing.
    /// </summary>
    public class SoundManager
    {
        private Dictionary<SoundEventType, string> sounds = new Dictionary<SoundEventType, string>();
        private bool disableSounds;

        public bool DisableSounds
        {
            get { return disableSounds; }
            set { disableSounds = value; }
        }

        public void Load()
        {
            sounds.Clear();
            foreach (SoundEventType type in Enum.GetValues(typeof(SoundEventType)))
            {
                string file = Path.Combine(PathManager.SoundPath, type + ".wav");
                if (File.Exists(file))
                {
                    sounds[type] = file;
                }
            }
        }

        /// <summary>
        /// Plays in the background; a sound that cannot be played is skipped.
        /// </summary>
        public void Play(SoundEventType type)
        {
            string file;
            if (disableSounds || !sounds.TryGetValue(type, out file))
            {
                return;
            }
            try
            {
                new SoundPlayer(file).Play();
            }
            catch (Exception e)
            {
                Logger.Log.AppendError("Unable to play sound " + file + ": " + e.Message);
            }
        }
    }
}
