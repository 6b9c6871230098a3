/*
 * Drives SongData through the same calls a caller makes, each test on a fresh SongFixture whose
 * database has one open song. Chords are added through CreateTempAccord and AddChord, and their
 * positions are character offsets into the lyrics. Multi-symbols span line indexes instead. The
 * tests check how UpdateLyrics keeps both in step as lines and characters are inserted or removed.
 * Positions and Ranges flatten a song's state into sorted values so expectations can be written
 * inline. CreateSong on the fixture's database replaces f.Song through the event handler, so the
 * code after it works on the new song.
 */
using System;
using System.Linq;
using Xunit;

namespace nsSongData.Tests
{
    public class SongDataTests : IDisposable
    {
        private readonly SongFixture f = new SongFixture();

        public void Dispose()
        {
            f.Dispose();
        }

        private static int[] Positions(SongData song)
        {
            // Sorted, so the assertions do not depend on the order in which Chords returns its
            // chords.
            return song.Chords.Select(c => c.Position).OrderBy(p => p).ToArray();
        }

        private static string Ranges(SongData song)
        {
            // Ordered by Value. Each test gives its symbols distinct values, so the string lists
            // their ranges in that order, for example "0-2 3-3 4-5".
            return string.Join(" ", song.MultiSymbols.OrderBy(m => m.Value).Select(m => m.StartLine + "-" + m.EndLine));
        }

        [Fact]
        public void SongInfoAndTranspositionChangeTheSong()
        {
            f.Events.Clear();
            f.Song.UpdateSongInfo("Title", "Artist", "Writer", "Composer", "Kind");
            // Six Change events are expected for the five fields set here.
            Assert.Equal(6, f.Events.Count(e => e == SongDatabase.eSongEventKind.Change));
            Assert.Equal(new[] { "Title", "Artist", "Writer", "Composer", "Kind" },
                new[] { f.Song.Title, f.Song.Artist, f.Song.Writer, f.Song.Composer, f.Song.Kind });

            f.Song.UpdateLyrics("La la la");
            f.AddChord(f.Song, eNote.B, "m", 0);
            // Bm up two semitones is C#m. C#m down three is then named Bbm, with a flat.
            f.Song.Transposition(2);
            Assert.Equal("C#m", f.Song.GetChordFromPosition(0).ToString());
            f.Song.Transposition(-3);
            Assert.Equal("Bbm", f.Song.GetChordFromPosition(0).ToString());
        }

        [Fact]
        public void LyricsInsertAndDeleteMoveChordsAndMultiSymbols()
        {
            f.Song.UpdateLyrics("ab\ncd\nef\ngh\nij");
            f.AddChord(f.Song, eNote.C, "maj", 4);
            f.AddChord(f.Song, eNote.G, "maj", 9);
            f.Song.AddMultiSymbol(1, 0, 1);
            f.Song.AddMultiSymbol(2, 2, 2);
            f.Song.AddMultiSymbol(3, 3, 4);

            // insert a line before line 1: later chords move right, a spanning symbol grows
            f.Song.UpdateLyrics("ab\nXY\ncd\nef\ngh\nij");
            // "XY\n" (3 characters) goes in at offset 3, so the chords at 4 and 9 move to 7 and
            // 12.
            Assert.Equal(new[] { 7, 12 }, Positions(f.Song));
            // The symbols were 0-1, 2-2 and 3-4. The one covering the insert point grows to 0-2,
            // and the others shift down one line.
            Assert.Equal("0-2 3-3 4-5", Ranges(f.Song));

            // delete two lines: chords inside go, symbols starting in them go, others shrink or move
            f.Song.UpdateLyrics("ab\nef\ngh\nij");
            // "XY\ncd\n" (offsets 3 to 8) goes. The chord at 7 lay inside it and is dropped, and
            // the one at 12 moves back 6 to 'g' at 6.
            Assert.Equal(new[] { 6 }, Positions(f.Song));
            Assert.Equal("0-0 2-3", Ranges(f.Song));
            Assert.Equal(eNote.G, f.Song.GetChordFromPosition(6).Note);

            // same length: nothing moves
            f.Song.UpdateLyrics("AB\nEF\nGH\nIJ");
            Assert.Equal(new[] { 6 }, Positions(f.Song));

            // a part replaced by text of another length: chords after it keep their characters
            f.DB.CreateSong();
            f.Song.UpdateLyrics("Hi there");
            f.AddChord(f.Song, eNote.C, "maj", 3);
            f.Song.UpdateLyrics("Hello, there");
            // "Hi" becomes "Hello,", 4 characters longer before the chord's 't' at 3, so the chord
            // moves to 7. Shortening the text again brings it back to 3.
            Assert.Equal(new[] { 7 }, Positions(f.Song));
            f.Song.UpdateLyrics("Hi there");
            Assert.Equal(new[] { 3 }, Positions(f.Song));

            // a chord right after a deleted span moves left with its character
            f.Song.UpdateLyrics("Hithere");
            // Removing the space at 2 moves 't', and its chord, from 3 to 2.
            Assert.Equal(new[] { 2 }, Positions(f.Song));

            // lines deleted from inside a symbol on past its end: the symbol is cut at the edit
            f.Song.UpdateLyrics("l0\nl1\nl2\nl3\nl4\nl5");
            f.Song.AddMultiSymbol(1, 1, 3);
            f.Song.UpdateLyrics("l0\nl1\nl5");
            Assert.Equal("1-1", Ranges(f.Song));
        }

        [Fact]
        public void ChordsAreAddedChangedCopiedAndDeleted()
        {
            f.Song.UpdateLyrics("Hello there");
            Chord temp = f.Song.CreateTempAccord();
            // Repeated calls return the same hidden chord, which is not part of Chords until
            // AddChord takes it.
            Assert.Same(temp, f.Song.CreateTempAccord());
            Assert.True(temp.Hide);
            Assert.Empty(f.Song.Chords);

            temp.Note = eNote.Fd;
            temp.Bass = eNote.Cd;
            temp.Symbol = "m";
            temp.Position = 6;
            // SaveChordState keeps the current fields so that LoadChordState can bring them back
            // after the A edit below.
            temp.SaveChordState();
            f.Song.AddChord(temp, false);
            Chord chord = f.Song.GetChordFromPosition(6);
            Assert.Equal("F#m", chord.ToString());
            // Fd and Cd are named with sharps, as F# and C#.
            Assert.Equal("F#", chord.NoteName());
            Assert.Equal("C#", chord.BassName());

            temp.Note = eNote.A;
            temp.LoadChordState();
            Assert.Equal(eNote.Fd, temp.Note);
            // CopyTo writes the stored chord's fields into the temp chord. Copying a chord onto
            // itself throws, and ChangeChord refuses the temp chord because it is not in the song.
            f.Song.GetChordFromPosition(6).CopyTo(ref temp);
            Assert.Throws<Exception>(() => chord.CopyTo(ref chord));
            Assert.Throws<Exception>(() => f.Song.ChangeChord(temp, eNote.A, eNote.A, "", 0));

            f.Song.ChangeChord(chord, eNote.D, eNote.D, "maj7", 1);
            // ChangeChord moves the chord itself, so nothing is left at 6.
            Assert.Null(f.Song.GetChordFromPosition(6));
            Assert.Equal("D7", f.Song.GetChordFromPosition(1).ToString());

            Chord copy = (Chord)chord.Clone();
            // Clone adds its result to the same song, so Chords grows to two, and the copy
            // compares unequal to its source.
            Assert.Equal(2, f.Song.Chords.Length);
            Assert.NotEqual(chord, copy);
            copy.Position = 8;
            // The range is inclusive. 0-7 finds only the chord at 1, and 1-8 also finds the clone
            // moved to 8.
            Assert.Single(SongData.GetChordsByPosition(f.Song, 0, 7));
            Assert.Equal(2, SongData.GetChordsByPosition(f.Song, 1, 8).Count);

            copy.Hide = true;
            // Hide can be set but not cleared again, and a position of -2 is refused. Both throw.
            Assert.Throws<Exception>(() => copy.Hide = false);
            Assert.Throws<Exception>(() => copy.Position = -2);
            f.Song.DeleteChord(copy);
            Assert.Single(f.Song.Chords);
            f.AddChord(f.Song, eNote.E, "maj", 3);
            // ClearAllChords removes chords no matter which path added them.
            f.Song.ClearAllChords();
            Assert.Empty(f.Song.Chords);
        }

        [Fact]
        public void AddChordReplacesAtItsPositionAndRefusesAnotherSongsChord()
        {
            SongData song = f.Song;
            song.UpdateLyrics("Hello there");
            f.AddChord(song, eNote.G, "maj", 0);
            f.AddChord(song, eNote.D, "maj", 0);
            f.AddChord(song, eNote.D, "maj", 0);
            // Adding at a position that already holds a chord replaces it, so three adds at 0
            // leave one D chord.
            Assert.Equal(eNote.D, song.Chords.Single().Note);

            f.DB.CreateSong();
            Chord other = f.Song.CreateTempAccord();
            other.Position = 2;
            // A chord made by another song's CreateTempAccord is refused, and this song's chords
            // are left as they were.
            Assert.Throws<Exception>(() => song.AddChord(other, false));
            Assert.Single(song.Chords);
        }

        [Fact]
        public void AddChordCopiesToLaterIdenticalLines()
        {
            f.Song.UpdateLyrics("Wake up\r\nSing along\r\nWake up\nWake up!");
            Chord chord = f.Song.CreateTempAccord();
            chord.Note = eNote.A;
            chord.Position = 2;
            // Passing true asks AddChord to repeat the chord on later lines with the same text.
            f.Song.AddChord(chord, true);
            Assert.Equal(new[] { 2, 23 }, Positions(f.Song));
        }

        [Fact]
        public void MultiSymbolsRefuseOverlapsAndEmptyLines()
        {
            f.Song.UpdateLyrics("l0\nl1\nl2\nl3\nl4\nl5\n\nl7");
            Assert.True(f.Song.AddMultiSymbol(1, 2, 4));
            MultiSymbol ms = f.Song.MultiSymbols.Single();
            Assert.Equal(3, ms.LinesCount);

            Assert.False(f.Song.CanInsertMultiSymbol(2, 2));
            Assert.False(f.Song.CanInsertMultiSymbol(3, 5));
            Assert.False(f.Song.CanInsertMultiSymbol(1, 2));
            Assert.False(f.Song.CanInsertMultiSymbol(6, 7));
            Assert.False(f.Song.CanInsertMultiSymbol(8, 8));
            Assert.False(f.Song.CanInsertMultiSymbol(-1, 0));
            Assert.False(f.Song.AddMultiSymbol(1, 4, 5));
            // Accepted: 0-1, which sits next to the symbol, and 5-7, which covers the empty line
            // without starting on it.
            Assert.True(f.Song.CanInsertMultiSymbol(0, 1));
            Assert.True(f.Song.CanInsertMultiSymbol(5, 7));

            Assert.False(f.Song.CanMoveMultiSymbol(ms, 2, 4));
            Assert.True(f.Song.CanMoveMultiSymbol(ms, 3, 5));
            Assert.True(f.Song.AddMultiSymbol(2, 5, 5));
            Assert.False(f.Song.CanMoveMultiSymbol(ms, 4, 5));

            f.Song.DeleteMultiSymbol(ms);
            Assert.Equal("5-5", Ranges(f.Song));
        }

        [Fact]
        public void ExportsPutChordNamesAboveTheirColumn()
        {
            // The ampersand is there to check escaping in the HTML export.
            f.Song.UpdateSongInfo("Tom & Jerry", "Artist", "Writer", "Composer", "Kind");
            f.Song.UpdateLyrics("Hello there\nSecond line");
            f.AddChord(f.Song, eNote.G, "maj", 0);
            Chord chord = f.Song.CreateTempAccord();
            chord.Note = eNote.A;
            chord.Bass = eNote.E;
            chord.Symbol = "maj7";
            chord.Position = 6;
            f.Song.AddChord(chord, false);
            f.AddChord(f.Song, eNote.C, "m", 19);

            SongViewParams view = new SongViewParams(f.Settings);
            string nl = Environment.NewLine;
            string text = f.Song.ExportAsText(view, "footer");
            // Each name is padded to its chord's column. G takes column 0 and A7/E starts at 6, so
            // five spaces sit between them. Cm is preceded by seven spaces.
            Assert.Contains(nl + "G     A7/E" + nl + "Hello there" + nl + "       Cm" + nl + "Second line" + nl, text);
            Assert.Contains("Tom & Jerry" + nl + nl + "Artist : Artist" + nl, text);
            // The footer ends the text, followed by one blank line.
            Assert.EndsWith(nl + "footer" + nl + nl, text);

            view.SetSongViewFilter(SongViewParams.eShowFilters.Title, false);
            view.SetSongViewFilter(SongViewParams.eShowFilters.Artist, false);
            Assert.DoesNotContain("Tom", f.Song.ExportAsText(view, ""));
            // Turning off the two filters drops the title and the artist line.
            Assert.DoesNotContain("Artist :", f.Song.ExportAsText(view, ""));

            view.SetSongViewFilter(SongViewParams.eShowFilters.Title, true);
            string html = f.Song.ExportAsHTML(view, "<b>footer</b>");
            // The HTML escapes the title, uses the default chord colour and wraps each chord name
            // in a span. The padding still counts only the visible name.
            Assert.Contains("<span class='title_Solberio'>Tom &amp; Jerry</span>", html);
            Assert.Contains("color: #195580;", html);
            Assert.Contains(nl + "<span class='note_solberio'>G</span>     <span class='note_solberio'>A7/E</span>" + nl + "Hello there" + nl, html);
            Assert.Contains(nl + "       <span class='note_solberio'>Cm</span>" + nl + "Second line", html);
            // The footer is inserted as given, without escaping, and the pre block is closed after
            // it.
            Assert.EndsWith("<b>footer</b>" + nl + "</pre> " + nl, html);
        }
    }
}
