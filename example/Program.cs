using System;
using System.IO;
using nsSongData;

namespace SongExample
{
    /// <summary>
    /// A caller's part: settings, a song database file, one song with a chord, saved, loaded
    /// again and exported as plain text.
    /// </summary>
    class Program
    {
        static SongData openSong;

        static void KeepSong(object sender, SongData songData, SongDatabase.eSongEventKind evKind)
        {
            if (songData != null)
                openSong = songData;
        }

        static SongDatabase OpenDatabase(SettingsManager settings, string dbFile)
        {
            SongDatabase songDB = new SongDatabase(settings);
            songDB.FilePath = dbFile;
            songDB.OnSongEvent += KeepSong;

            string error;
            if (File.Exists(dbFile) && !songDB.LoadSafe(out error))
                throw new Exception(error);
            if (!songDB.CustomActionForSong(out error))
                throw new Exception(error);
            return songDB;
        }

        static void Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "SongExample");
            Directory.CreateDirectory(folder);
            string dbFile = Path.Combine(folder, "Database.sdb");

            SettingsManager settings = new SettingsManager(Path.Combine(folder, "Settings.xml"));
            settings.Load();
            // SongDatabase and SongViewParams write different top nodes: give them one root.
            settings.BaseXPath = "Settings";

            SongDatabase songDB = OpenDatabase(settings, dbFile);
            openSong.UpdateSongInfo("Morning Song", "The Example Band", "A. Writer", "C. Composer", "Folk");
            openSong.UpdateLyrics("Wake up, the sun is high\nSing along with me");

            Chord chord = openSong.CreateTempAccord();
            chord.Note = eNote.G;
            chord.Bass = eNote.G;
            chord.Symbol = "maj";
            chord.Position = 8;
            openSong.AddChord(chord, false);

            string error;
            if (!songDB.SaveFile(out error))
                throw new Exception(error);

            // A second database on the same file sees the saved song.
            openSong = null;
            OpenDatabase(settings, dbFile);
            Console.Write(openSong.ExportAsText(new SongViewParams(settings), "Exported by the example"));
        }
    }
}
