/*
 * Tests SongDatabase as a caller sees it. Each test gets a SongFixture whose database has already
 * done its first start, creating and saving one song titled "Untitled 1". The fixture's handler
 * records every event kind and keeps the song handed with it, so after any create, open, delete or
 * undo, f.Song is the song the database has open. f.Save writes the file, and f.Open builds a new
 * database object on that same file. Snapshots, the recently opened list and import and export are
 * checked through titles, IDs and the order of events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace nsSongData.Tests
{
    public class SongDatabaseTests : IDisposable
    {
        private readonly SongFixture f = new SongFixture();

        public void Dispose()
        {
            f.Dispose();
        }

        [Fact]
        public void FirstRunCreatesASongThatSavesEncryptedAndLoadsBack()
        {
            // With no file yet, CustomActionForSong creates a song and saves it, raising Create
            // and then Save.
            Assert.Equal(new[] { SongDatabase.eSongEventKind.Create, SongDatabase.eSongEventKind.Save }, f.Events.ToArray());
            Assert.Equal("Untitled 1", f.Song.Title);

            f.Song.UpdateSongInfo("Harbour Lights", "The Quays", "Ann Lee", "Bo Ray", "Folk");
            f.Song.UpdateLyrics("Lights on the water");
            f.AddChord(f.Song, eNote.A, "m", 7);
            f.Save();
            Assert.Equal(SongDatabase.eSongEventKind.Save, f.Events.Last());
            byte[] saved = File.ReadAllBytes(f.FilePath);
            // The saved bytes must not hold the title as plain ASCII.
            Assert.DoesNotContain("Harbour", Encoding.ASCII.GetString(saved));

            f.DB.BackUp();
            // BackUp copies the saved file byte for byte to DatabaseBackUp.sdb in the same folder.
            Assert.Equal(saved, File.ReadAllBytes(Path.Combine(f.Folder, "DatabaseBackUp.sdb")));

            SongDatabase loaded = f.Open();
            Assert.Equal(SongDatabase.eSongEventKind.Open, f.Events.Last());
            Assert.Equal("Harbour Lights", f.Song.Title);
            Assert.Equal("Lights on the water", f.Song.Lyrics);
            Assert.Equal("Am", f.Song.GetChordFromPosition(7).ToString());
            // Reopening gives one song whose fields and chord match what was saved.
            Assert.Equal(1, loaded.Length);
        }

        [Fact]
        public void LoadSafeLeavesAFileThatDoesNotDecryptAsItIs()
        {
            File.WriteAllText(f.FilePath, "not a song database");
            f.Events.Clear();

            string error;
            Assert.False(f.DB.LoadSafe(out error));
            // A file that does not decrypt gives this exact message, raises no event and is not
            // overwritten.
            Assert.Equal("cryptographic error", error);
            Assert.Empty(f.Events);
            Assert.Equal("not a song database", File.ReadAllText(f.FilePath));
        }

        [Fact]
        public void SavePolitelySavesRevertsOrCancels()
        {
            f.Song.UpdateLyrics("First verse");
            f.Save();
            int id = f.Song.ID;
            string error;

            f.Song.Title = "Saved";
            CancelEventArgs e = new CancelEventArgs();
            // The confirm callback picks the branch. Yes saves and leaves Cancel unset.
            Assert.True(f.DB.SavePolitely((text, caption) => ConfirmationResult.Yes, "Save?", "Song", e, out error));
            Assert.False(e.Cancel);
            Assert.Equal(SongDatabase.eSongEventKind.Save, f.Events.Last());

            f.Song.Title = "Dropped";
            Assert.True(f.DB.SavePolitely((text, caption) => ConfirmationResult.No, "Save?", "Song", e, out error));
            // No drops the unsaved title, so the database reports the saved one.
            Assert.Equal("Saved", f.DB.GetSongTitle(id));

            f.DB.OpenSongData(id);
            f.Song.Title = "Kept open";
            Assert.True(f.DB.SavePolitely((text, caption) => ConfirmationResult.Cancel, "Save?", "Song", e, out error));
            Assert.True(e.Cancel);
            // Cancel still returns true, sets e.Cancel and keeps the edit in memory.
            Assert.Equal("Kept open", f.DB.GetSongTitle(id));
        }

        [Fact]
        public void CatalogueListsFindsOpensAndDeletesSongs()
        {
            int first = f.Song.ID;
            f.DB.CreateSong("Second", "Artist 2", "Writer 2", "Composer 2", "Pop");
            int second = f.Song.ID;
            Assert.Equal(SongDatabase.eSongEventKind.Create, f.Events.Last());

            Assert.Equal(2, f.DB.Length);
            // Titles come back in creation order. The Author column holds the writer, and it is
            // empty for the first-run song.
            Assert.Equal(new[] { "Untitled 1", "Second" }, f.DB.GetAllSongTitles().Select(t => t.Value));
            Assert.Equal(new[] { "", "Writer 2" }, f.DB.GetAllSongSpecificInfo("Author"));
            Assert.Equal("Second", f.DB.GetSongTitle(second));
            // An unknown ID gives an empty title rather than throwing, while OpenSongData does
            // throw for it.
            Assert.Equal("", f.DB.GetSongTitle(99));
            // SelectSongTable takes a row filter such as "Kind = 'Pop'" and returns rows with an
            // ID column.
            Assert.Equal(second, (int)f.DB.SelectSongTable("Kind = 'Pop'").Single()["ID"]);
            f.DB.OpenLastSong();
            Assert.Equal(second, f.Song.ID);

            f.DB.OpenSongData(first);
            Assert.Equal(SongDatabase.eSongEventKind.Open, f.Events.Last());
            Assert.Equal(first, f.Song.ID);
            Assert.Throws<Exception>(() => f.DB.OpenSongData(99));

            f.Song.Title = "Renamed";
            // Setting a property on the open song raises Change through the database.
            Assert.Equal(SongDatabase.eSongEventKind.Change, f.Events.Last());

            // DeleteSong returns false for the song that is open and true for another one, and it
            // throws for an ID already gone.
            Assert.False(f.DB.DeleteSong(first));
            Assert.True(f.DB.DeleteSong(second));
            Assert.Throws<Exception>(() => f.DB.DeleteSong(second));
            Assert.Equal(1, f.DB.Length);

            f.DB.OpenLastSong();
            Assert.Equal(first, f.Song.ID);
        }

        [Fact]
        public void AddSongCopiesASongWithItsChordsAndMultiSymbols()
        {
            using (SongFixture other = new SongFixture())
            {
                other.Song.UpdateSongInfo("Hello", "Artist", "Writer", "Composer", "Kind");
                other.Song.UpdateLyrics("Hello\nworld");
                other.AddChord(other.Song, eNote.F, "m", 2);
                other.Song.AddMultiSymbol(3, 0, 1);

                // The copy outlives the source database, which is disposed before the assertions
                // below.
                f.DB.AddSong(other.Song);
            }

            Assert.Equal(2, f.DB.Length);
            f.DB.OpenSongData(f.DB.GetAllSongTitles().Single(t => t.Value == "Hello").Key);
            Assert.Equal("Writer", f.Song.Writer);
            Assert.Equal("Fm", f.Song.Chords.Single().ToString());
            Assert.Equal(2, f.Song.Chords.Single().Position);
            MultiSymbol ms = f.Song.MultiSymbols.Single();
            // The multi-symbol's value and its start and end lines carry over unchanged.
            Assert.Equal(new[] { 3, 0, 1 }, new[] { ms.Value, ms.StartLine, ms.EndLine });
        }

        [Fact]
        public void DeleteCurrentSongOpensTheNextRecentSongOrANewOne()
        {
            int first = f.Song.ID;
            f.DB.CreateSong("Second", "", "", "", "");
            int second = f.Song.ID;
            f.Events.Clear();

            f.DB.DeleteCurrentSong();
            // Deleting the open song raises Delete and then Open, switching to the remaining song,
            // which also becomes the last opened.
            Assert.Equal(new[] { SongDatabase.eSongEventKind.Delete, SongDatabase.eSongEventKind.Open }, f.Events.ToArray());
            Assert.Equal(1, f.DB.Length);
            Assert.Equal("", f.DB.GetSongTitle(second));
            Assert.Equal(first, f.Song.ID);
            Assert.Equal(first, f.DB.GetLastOpenedSong().Value.Key);

            f.DB.DeleteCurrentSong();
            Assert.Equal(1, f.DB.Length);
            // With no song left, a new one is created, again titled Untitled 1, and saved, so
            // Length stays 1.
            Assert.NotEqual(first, f.Song.ID);
            Assert.Equal("Untitled 1", f.Song.Title);
            Assert.Equal(SongDatabase.eSongEventKind.Save, f.Events.Last());
        }

        [Fact]
        public void RecentlyOpenedListDropsItsFirstUnanchoredSongAtSix()
        {
            int first = f.Song.ID;
            f.DB.SetLastOpenedSongAnchor(first, true);
            List<int> ids = new List<int> { first };
            for (int i = 2; i <= 6; i++)
            {
                f.DB.CreateSong();
                ids.Add(f.Song.ID);
            }

            List<KeyValuePair<int, string>> recent = f.DB.GetLastOpenedSongs();
            // Six songs were opened but the list holds five. The oldest unanchored song, ids[1],
            // is dropped, and the anchored first song stays at the front.
            Assert.Equal(new[] { ids[0], ids[2], ids[3], ids[4], ids[5] }, recent.Select(r => r.Key));
            Assert.Equal("Untitled 6", recent.Last().Value);
            Assert.True(f.DB.IsLastOpenedSongAnchored(first));
            // Anchoring applies to one song at a time and can be cleared again.
            Assert.False(f.DB.IsLastOpenedSongAnchored(ids[2]));

            f.DB.SetLastOpenedSongAnchor(first, false);
            Assert.False(f.DB.IsLastOpenedSongAnchored(first));
        }

        [Fact]
        public void ExportedSongsImportIntoAnotherDatabase()
        {
            f.Song.UpdateSongInfo("Travelling", "Artist", "Writer", "Composer", "Blues");
            f.Song.UpdateLyrics("On the road\nagain");
            f.AddChord(f.Song, eNote.E, "7", 3);
            Assert.True(f.Song.AddMultiSymbol(2, 0, 1));

            DataSet songs = f.DB.ExportSongs(new List<string> { f.Song.ID.ToString() });
            // An empty ID list still gives a DataSet with an empty Song table.
            Assert.Equal(0, f.DB.ExportSongs(new List<string>()).Tables["Song"].Rows.Count);

            using (SongFixture other = new SongFixture())
            {
                // The other database already holds its own first song, so importing one song makes
                // two.
                other.DB.ImportSongs(songs);
                Assert.Equal(2, other.DB.Length);
                other.DB.OpenSongData(other.DB.GetAllSongTitles().Single(t => t.Value == "Travelling").Key);
                // Lyrics, chord and multi-symbol all survive the DataSet round trip.
                Assert.Equal("On the road\nagain", other.Song.Lyrics);
                Assert.Equal("E7", other.Song.GetChordFromPosition(3).ToString());
                MultiSymbol ms = other.Song.MultiSymbols.Single();
                Assert.Equal(new[] { 2, 0, 1 }, new[] { ms.Value, ms.StartLine, ms.EndLine });
            }
        }

        [Fact]
        public void UndoAndRedoRestoreSnapshotsAfterLoad()
        {
            // Undo is checked on a database loaded from file, after the first-run song has been
            // saved.
            f.Save();
            f.DB = f.Open();
            List<string> states = new List<string>();
            f.DB.OnCheckCanUndoRedo += (sender, canUndo, canRedo) => states.Add(canUndo + "/" + canRedo);

            f.DB.TakeSnap();
            // A single snapshot leaves nothing to undo. A second one taken after edits does.
            Assert.False(f.DB.CanUndo());
            f.Song.Title = "Edited";
            f.AddChord(f.Song, eNote.D, "maj", 0);
            f.DB.TakeSnap();
            Assert.True(f.DB.CanUndo());

            // Undo goes back to the first snapshot, with the original title and no chords, and
            // raises UndoRedo.
            f.DB.Undo();
            Assert.Equal("Untitled 1", f.Song.Title);
            Assert.Empty(f.Song.Chords);
            Assert.False(f.DB.CanUndo());
            Assert.True(f.DB.CanRedo());
            Assert.Equal(SongDatabase.eSongEventKind.UndoRedo, f.Events.Last());

            // Redo returns to the second snapshot and leaves nothing further to redo.
            f.DB.Redo();
            Assert.Equal("Edited", f.Song.Title);
            Assert.Single(f.Song.Chords);
            Assert.False(f.DB.CanRedo());
            // One notification comes per TakeSnap, Undo and Redo call, in call order.
            Assert.Equal(new[] { "False/False", "True/False", "False/True", "True/False" }, states);
        }
    }
}
