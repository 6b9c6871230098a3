using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace nsSongData.Tests
{
    /// <summary>
    /// A caller's start in a folder of its own: settings under one root, a song database on a
    /// file, and a handler that keeps the song it is handed.
    /// </summary>
    class SongFixture : IDisposable
    {
        public readonly string Folder;
        public readonly SettingsManager Settings;
        public SongDatabase DB;
        public SongData Song;
        public List<SongDatabase.eSongEventKind> Events = new List<SongDatabase.eSongEventKind>();

        public SongFixture()
        {
            Folder = Path.Combine(Path.GetTempPath(), "nsSongDataTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Settings = new SettingsManager(Path.Combine(Folder, "Settings.xml"));
            Settings.Load();
            Settings.BaseXPath = "Settings";
            DB = Open();
        }

        public string FilePath { get { return Path.Combine(Folder, "Database.sdb"); } }

        /// <summary>
        /// A new database on the same file: LoadSafe when it exists, then CustomActionForSong.
        /// </summary>
        public SongDatabase Open()
        {
            SongDatabase db = new SongDatabase(Settings);
            db.FilePath = FilePath;
            db.OnSongEvent += (sender, songData, evKind) =>
            {
                Events.Add(evKind);
                if (songData != null)
                    Song = songData;
            };

            string error;
            if (File.Exists(FilePath))
                Assert.True(db.LoadSafe(out error), error);
            Assert.True(db.CustomActionForSong(out error), error);
            return db;
        }

        public Chord AddChord(SongData song, eNote note, string symbol, int position)
        {
            Chord chord = song.CreateTempAccord();
            chord.Note = note;
            chord.Bass = note;
            chord.Symbol = symbol;
            chord.Position = position;
            song.AddChord(chord, false);
            return song.GetChordFromPosition(position);
        }

        public void Save()
        {
            string error;
            Assert.True(DB.SaveFile(out error), error);
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
