// Stand-in for EasyStorage, the Xbox 360 save-game library (not on NuGet): the same calls, kept to
// what the game uses, storing plain files on disk.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    /// <summary>
    /// Reads or writes a save file through the stream it is given.
    /// </summary>
    public delegate void FileAction(Stream stream);

    public enum SaveDeviceEventResponse
    {
        Force
    }

    public enum Language
    {
        English
    }

    public class SaveDeviceEventArgs : EventArgs
    {
        public SaveDeviceEventResponse Response { get; set; }
    }

    /// <summary>
    /// The library's language setting for its prompts; the disk stand-in shows none.
    /// </summary>
    public static class EasyStorageSettings
    {
        public static void SetSupportedLanguages(params Language[] languages)
        {
        }
    }

    public interface IAsyncSaveDevice
    {
        bool IsReady { get; }
        bool IsBusy { get; }
        void SaveAsync(string containerName, string fileName, FileAction saveAction);
        bool FileExists(string containerName, string fileName);
        void Load(string containerName, string fileName, FileAction loadAction);
    }

    /// <summary>
    /// A save device over a folder on disk: &lt;root&gt;\&lt;container&gt;\&lt;file&gt;. The root is the
    /// TEST_SAVE_DIR environment variable when set, else a "test" folder in the user's local
    /// application data. Saving writes at once, so the device is never busy.
    /// </summary>
    public class SaveDevice : GameComponent, IAsyncSaveDevice
    {
        private bool promptPending;
        private bool isReady;

        public event EventHandler DeviceSelected;

        // A folder on disk has no selector to cancel and cannot be unplugged, so these never fire.
#pragma warning disable 0067
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;
#pragma warning restore 0067

        public SaveDevice()
            : base(null)
        {
        }

        public bool IsReady
        {
            get { return isReady; }
        }

        public bool IsBusy
        {
            get { return false; }
        }

        /// <summary>
        /// Asks for a device. The selection arrives in the next Update, through DeviceSelected.
        /// </summary>
        public void PromptForDevice()
        {
            promptPending = true;
        }

        public override void Update(GameTime gameTime)
        {
            if (promptPending)
            {
                promptPending = false;
                isReady = true;
                if (DeviceSelected != null)
                    DeviceSelected(this, EventArgs.Empty);
            }
            base.Update(gameTime);
        }

        public void SaveAsync(string containerName, string fileName, FileAction saveAction)
        {
            string path = GetPath(containerName, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
            {
                saveAction(stream);
            }
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(GetPath(containerName, fileName));
        }

        public void Load(string containerName, string fileName, FileAction loadAction)
        {
            using (FileStream stream = File.OpenRead(GetPath(containerName, fileName)))
            {
                loadAction(stream);
            }
        }

        private static string GetPath(string containerName, string fileName)
        {
            string root = Environment.GetEnvironmentVariable("TEST_SAVE_DIR");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "test");
            return Path.Combine(root, containerName, fileName);
        }
    }

    /// <summary>
    /// The device shared by all players; on disk it is the plain SaveDevice.
    /// </summary>
    public class SharedSaveDevice : SaveDevice
    {
    }
}
