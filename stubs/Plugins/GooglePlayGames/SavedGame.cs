// Stand-in for the Google Play Games plug-in's saved games (BasicApi.SavedGame): each saved game is a file under the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Only two statuses are defined here; the real enum also has timeout, internal and
    /// authentication errors.
    /// </summary>
    public enum SavedGameRequestStatus
    {
        Success,
        BadInputError
    }

    public enum ConflictResolutionStrategy
    {
        UseUnmerged
    }

    public enum SelectUIStatus
    {
        UserClosedUI
    }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }

    /// <summary>
    /// Only a description can be updated here; the real update can also set a cover image and the
    /// played time.
    /// </summary>
    public struct SavedGameMetadataUpdate
    {
        private readonly string mDescription;

        private SavedGameMetadataUpdate(Builder builder)
        {
            mDescription = builder.Description;
        }

        internal string UpdatedDescription
        {
            get { return mDescription; }
        }

        public struct Builder
        {
            internal string Description;

            public Builder WithUpdatedDescription(string description)
            {
                Description = description;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate(this);
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

        void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI,
            bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata,
            byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback);
    }

    // The signed-in user's saved games: <data>/GooglePlayGames/<user id>/<name>.sav (data) and .txt (description).
    internal class FileSavedGameClient : ISavedGameClient
    {
        private class Metadata : ISavedGameMetadata
        {
            public string Filename { get; set; }
            public bool IsOpen;
        }

        public readonly string UserId;
        private readonly string mDir;

        public FileSavedGameClient(string userId)
        {
            UserId = userId;
            mDir = Path.Combine(Application.persistentDataPath, "GooglePlayGames", userId);
        }

        private string dataPath(string filename)
        {
            return Path.Combine(mDir, filename + ".sav");
        }

        private static bool validName(string filename)
        {
            return !string.IsNullOrEmpty(filename) && filename.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        // A new saved game is empty until its first commit; there is one copy, so there is never a conflict.
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            // The data source and conflict strategy are ignored, as there is only the local file
            // to open.
            if (!validName(filename))
            {
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            PlayGamesPlatform.Log("opened saved game " + filename);
            callback(SavedGameRequestStatus.Success, new Metadata { Filename = filename, IsOpen = true });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            Metadata m = metadata as Metadata;
            if (m == null || !m.IsOpen)
            {
                completedCallback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            string path = dataPath(m.Filename);
            completedCallback(SavedGameRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
        }

        // There is no picker to show: the player closes it at once.
        public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI,
            bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback)
        {
            PlayGamesPlatform.Log("saved game picker: " + uiTitle);
            callback(SelectUIStatus.UserClosedUI, null);
        }

        // Writes the data and closes the saved game, as the plug-in does.
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata,
            byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Metadata m = metadata as Metadata;
            if (m == null || !m.IsOpen || updatedBinaryData == null)
            {
                callback(SavedGameRequestStatus.BadInputError, metadata);
                return;
            }
            Directory.CreateDirectory(mDir);
            File.WriteAllBytes(dataPath(m.Filename), updatedBinaryData);
            if (updateForMetadata.UpdatedDescription != null)
                File.WriteAllText(Path.Combine(mDir, m.Filename + ".txt"), updateForMetadata.UpdatedDescription);
            m.IsOpen = false;
            PlayGamesPlatform.Log("committed saved game " + m.Filename);
            callback(SavedGameRequestStatus.Success, new Metadata { Filename = m.Filename });
        }

        /// <summary>
        /// Lists only this machine's .sav files, whatever the source asks for; the real client asks
        /// the Play Games service.
        /// </summary>
        public void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback)
        {
            List<ISavedGameMetadata> list = new List<ISavedGameMetadata>();
            if (Directory.Exists(mDir))
            {
                foreach (string f in Directory.GetFiles(mDir, "*.sav"))
                    list.Add(new Metadata { Filename = Path.GetFileNameWithoutExtension(f) });
            }
            callback(SavedGameRequestStatus.Success, list);
        }
    }
}
