/*
 * Wraps one song row of a DataSet as an editable song. Its setters write into the row and raise a
 * change event through the owning SongDatabase. Chords and multi-line symbols are rows in the same
 * DataSet's Accord and MultiSymbol tables, and each access re-reads them through the Chord and
 * MultiSymbol helpers. The edit methods keep those rows in step with the lyrics: UpdateLyrics
 * shifts, drops or trims chord positions and symbol line ranges for one contiguous edit before it
 * stores the new text. Adding or moving a chord replaces any chord already at the target position.
 * SettingsManager reads and writes settings in an XML file by slash paths under a base path,
 * creating missing elements on first read or write.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace nsSongData
{
    [Serializable]
    public class SongData
    {
        /// <summary>
        /// The song's row. Every property reads and writes it directly, and its Table.DataSet is
        /// the one whose Accord and MultiSymbol tables the chord and symbol methods use. The
        /// constructor rejects a row with no table or DataSet.
        /// </summary>
        internal DataRow drSong;
        /// <summary>
        /// Owner that receives the change events; SongDatabase() returns it.
        /// </summary>
        private SongDatabase songDB;
        public int ID
        {
            get
            {
                // The cast assumes the ID column holds an int. Setting ID raises no change event,
                // unlike the text properties.
                return (int)drSong["ID"];
            }
            set
            {
                drSong["ID"] = value;
            }
        }
        public string Title
        {
            get
            {
                // ToString turns a DBNull field into an empty string, so the text getters never
                // return null.
                return drSong["Title"].ToString();
            }
            set
            {
                drSong["Title"] = value;
                SongDatabase().FireSongEvent(this, nsSongData.SongDatabase.eSongEventKind.Change);
            }
        }
        public string Writer
        {
            // Writer is stored in the "Author" column.
            get { return drSong["Author"].ToString(); }
            set
            {
                drSong["Author"] = value;
                SongDatabase().FireSongEvent(this, nsSongData.SongDatabase.eSongEventKind.Change);
            }
        }
        public string Composer
        {
            get { return drSong["Composer"].ToString(); }
            set
            {
                drSong["Composer"] = value;
                SongDatabase().FireSongEvent(this, nsSongData.SongDatabase.eSongEventKind.Change);
            }
        }

        public string Artist
        {
            get { return drSong["Artist"].ToString(); }
            set
            {
                drSong["Artist"] = value;
                SongDatabase().FireSongEvent(this, nsSongData.SongDatabase.eSongEventKind.Change);
            }

        }
        public string Kind
        {
            get { return drSong["Kind"].ToString(); }
            set
            {
                drSong["Kind"] = value;
                SongDatabase().FireSongEvent(this, nsSongData.SongDatabase.eSongEventKind.Change);
            }
        }
        public string Lyrics
        {
            get { return drSong["Lyrics"].ToString(); }
            set
            {
                // The row is written only when the text differs, but the change event below fires
                // either way.
                if (drSong["Lyrics"].ToString() != value)
                {
                    drSong["Lyrics"] = value;
                }
                SongDatabase().FireSongEvent(this, nsSongData.SongDatabase.eSongEventKind.Change);
            }
        }

        public Chord[] Chords
        {
            get
            {
                // Built fresh from the tables on every read, so the array reflects rows added or
                // removed since the last read.
                return Chord.GetSongDataChords(this).ToArray();
            }
        }

        public List<MultiSymbol> MultiSymbols
        {
            get
            {
                return MultiSymbol.GetSongDataMultiSymbols(this);
            }
        }

        public Chord GetChordFromPosition(int Position)
        {
            List<Chord> lChords = Chord.GetSongDataChords(this);
            // Returns the first chord whose position matches exactly, or null when no chord sits
            // there.
            return lChords.Find(delegate(Chord f) { return f.Position == Position; });
        }

        internal SongData(SongDatabase songDB, DataRow drSong)
        {
            // The row must belong to a table inside a DataSet, because the chord and symbol
            // methods reach the sibling tables through drSong.Table.DataSet.
            if (drSong.Table == null || drSong.Table.DataSet == null)
            {
                throw new Exception("Song cannot be null");
            }

            this.songDB = songDB;
            this.drSong = drSong;
        }

        internal bool IsEmpty
        {
            get
            {
                // Title is not checked, so a song with only a title still counts as empty. DBNull
                // fields count as empty because ToString gives "".
                return drSong["Author"].ToString() == "" &&
                        drSong["Composer"].ToString() == "" &&
                        drSong["Artist"].ToString() == "" &&
                        drSong["Kind"].ToString() == "" &&
                        drSong["Lyrics"].ToString() == "";
            }
        }

        /// <summary>
        /// Temporary chord made on the first call to CreateTempAccord; later calls return the same
        /// instance.
        /// </summary>
        Chord tempAccord;
        public Chord CreateTempAccord()
        {
            if (tempAccord == null) tempAccord = Chord.CreateTempChord(this);
            return tempAccord;
        }

        public void UpdateSongInfo(string title, string artist, string author, string composer, string kind)
        {
            // Each setter already fires a Change event, and one more fires after all five, so
            // listeners receive six events per call.
            Title = title;
            Artist = artist;
            Writer = author;
            Composer = composer;
            Kind = kind;

            songDB.FireSongEvent(this, nsSongData.SongDatabase.eSongEventKind.Change);
        }

        public void Transposition(int step)
        {
            foreach (Chord ch in Chords)
            {
                // Each chord transposes itself by the same step.
                ch.Transport(step);
            }
        }

        public bool AddMultiSymbol(int value, int startLine, int endLine)
        {
            if (CanInsertMultiSymbol(startLine, endLine))
            {
                // Rows.Add takes values in column order: song ID, symbol value, start line, end
                // line.
                this.drSong.Table.DataSet.Tables["MultiSymbol"].Rows.Add(this.ID, value, startLine, endLine);
                return true;
            }
            else
                return false;
        }

        public bool CanInsertMultiSymbol(int startLine, int endLine)
        {
            // Line indexes are zero-based over a split on '\n'. A '\r' stays at the end of each
            // line, so a line holding only "\r" is not empty here.
            string[] lines = Lyrics.Split('\n');
            // Only startLine is range-checked; endLine takes part only in the overlap test below.
            if (startLine < 0 || startLine >= lines.Length || lines[startLine] == "")
                return false;
            List<MultiSymbol> lMS = MultiSymbols;
            foreach (MultiSymbol ms in lMS)
            {
                if (startLine == ms.StartLine ||
                    (startLine > ms.StartLine && startLine <= ms.EndLine) ||
                    (startLine < ms.StartLine && endLine >= ms.StartLine))
                    return false;
            }
            return true;
        }

        public bool CanMoveMultiSymbol(MultiSymbol mSymbol, int startLine, int endLine)
        {
            string[] lines = Lyrics.Split('\n');
            if (startLine < 0 || startLine >= lines.Length || lines[startLine] == "")
                return false;
            List<MultiSymbol> lMS = MultiSymbols;
            foreach (MultiSymbol ms in lMS)
            {
                // The symbol being moved is skipped in the overlap test. Asking to move it onto
                // its own current span returns false.
                if (mSymbol == ms)
                {
                    if (ms.StartLine == startLine && ms.EndLine == endLine)
                        return false;
                    continue;
                }
                if (startLine == ms.StartLine ||
                    (startLine > ms.StartLine && startLine <= ms.EndLine) ||
                    (startLine < ms.StartLine && endLine >= ms.StartLine))
                    return false;
            }
            return true;
        }

        public void AddChord(Chord ch, bool addToSameLyrics)
        {
            // The list is only a local copy from the tables. Rows in the DataSet are what the rest
            // of the code sees.
            List<Chord> lChords = Chord.GetSongDataChords(this);
            // The chord's row must sit in this song's DataSet; otherwise an exception is thrown.
            if (ch.DataChord.Table != null &&
                    ch.DataChord.Table.DataSet == this.drSong.Table.DataSet)
            {
                // A chord equal to an existing one in note, bass, position and symbol is silently
                // ignored.
                if (lChords.Find((adTemp) =>
                            (adTemp.Note == ch.Note &&
                            adTemp.Bass == ch.Bass &&
                            adTemp.Position == ch.Position &&
                            adTemp.Symbol == ch.Symbol)) == null)
                {
                    // The chord's SongID must match this song's ID. Both sides are compared as
                    // strings.
                    if (ch.DataChord["SongID"].ToString() != this.drSong["ID"].ToString())
                    {
                        throw new Exception("Cannot add chord from other song");
                    }

                    // Keeps one chord per position: whatever chord already sits there is removed
                    // first.
                    Chord prevChord = GetChordFromPosition(ch.Position);
                    if (prevChord != null)
                        prevChord.RemoveFromDatabase();

                    ch.IsTemporary = false;
                    // A row from the "tmpAccord" table is copied by value into "Accord". The chord
                    // object keeps its temporary row and stays marked temporary.
                    if (ch.DataChord.Table.TableName == "tmpAccord")
                    {
                        this.drSong.Table.DataSet.Tables["Accord"].Rows.Add(ch.DataChord.ItemArray);
                        ch.IsTemporary = true;
                    }

                    lChords.Add(ch);

                    // Copies the chord to every later lyric line with the same text. Those copies
                    // pass false here, so they do not repeat further.
                    if (addToSameLyrics)
                        AddChordToSameLyrics(ch);
                }
            }
            else
            {
                throw new Exception("Accord must have the same DataSet Song has");
            }
        }

        public void DeleteChord(Chord selectedChord)
        {
            List<Chord> lChords = Chord.GetSongDataChords(this);
            // Chords of other songs are ignored without error.
            if (lChords.Contains(selectedChord))
            {
                selectedChord.RemoveFromDatabase();
            }
        }

        public void DeleteMultiSymbol(MultiSymbol ms)
        {
            ms.RemoveFromDatabase();
        }

        public void ClearAllChords()
        {
            // Chords is re-read on each pass, so every iteration deletes the current first chord
            // until none remain.
            while (this.Chords.Length > 0)
            {
                DeleteChord(this.Chords[0]);
            }
        }

        public void ChangeChord(Chord chord, eNote note, eNote bass, string symbol, int position)
        {
            // Temporary chords and chords of other songs are refused with an exception.
            if (chord.IsTemporary)
                throw new Exception("Cannot Change Temp Chord");

            if (chord.DataChord["SongID"].ToString() != this.drSong["ID"].ToString())
                throw new Exception("Cannot change chord from other song");
            chord.Note = note;
            chord.Bass = bass;
            chord.Symbol = symbol;
            // Only a real move clears the target position. The chord at the old spot is itself and
            // is kept.
            if (chord.Position != position)
            {
                Chord prevChord = GetChordFromPosition(position);
                if (prevChord != null)
                    prevChord.RemoveFromDatabase();
                chord.Position = position;
            }

        }

        private void AddChordToSameLyrics(Chord ch)
        {
            // Empty lyrics give no line to match, so nothing is copied.
            if (this.Lyrics == "") return;
            string[] lyricline = this.Lyrics.Split('\n');
            int pos = 0;
            string chordLyric = "";
            int chordOffset = 0;
            int Line = 1;

            // First pass finds the chord's line (1-based) and its offset inside that line. pos is
            // the line's starting character, and the +1 below skips the '\n'.
            foreach (string lyric in lyricline)
            {
                int nextPos = pos + lyric.Length;

                // The bound is inclusive, so a chord on the '\n' after a line belongs to that
                // line.
                if (ch.Position >= pos && ch.Position <= nextPos)
                {
                    chordLyric = lyric;
                    chordOffset = ch.Position - pos;
                    break;
                }

                pos = nextPos + 1;
                Line++;
            }


            int i1 = 1, pos1 = 0;
            {
                eNote pNote = ch.Note;
                eNote pBass = ch.Bass;
                string pSymbol = ch.Symbol;

                foreach (string lyric in lyricline)
                {
                    int nextPos = pos1 + lyric.Length;

                    // Lines are compared without '\r', so CRLF and LF copies of the same text
                    // match. Only lines after the source line are used.
                    if (i1 > Line && lyric.Replace("\r", "") == chordLyric.Replace("\r", ""))
                    {
                        ch.Position = pos1 + chordOffset;
                        // The same chord object is reused for each copy, with its Position
                        // reassigned before every AddChord call.
                        this.AddChord(ch, false);
                    }

                    pos1 = nextPos + 1;
                    i1++;
                }

                // Note, bass and symbol are restored after the loop. Position keeps the last value
                // set inside the loop.
                ch.Note = pNote;
                ch.Bass = pBass;
                ch.Symbol = pSymbol;
            }
        }

        /// <summary>
        /// Replaces the lyrics and first shifts chords and symbols to follow one contiguous insert
        /// or delete. A replaced part of another length counts as an insert or delete of the
        /// length difference where the texts first differ.
        /// </summary>
        public void UpdateLyrics(string text)
        {
            // Both lists are read before Lyrics changes, because every position below is measured
            // against the old text.
            List<MultiSymbol> lMS = MultiSymbol.GetSongDataMultiSymbols(this);
            List<Chord> lAccords = Chord.GetSongDataChords(this);

            if (lAccords == null && lMS == null)
            {
                this.Lyrics = text;
                return;
            }
            // Equal lengths skip all shifting: only the text is replaced, and chords and symbols
            // keep their positions.
            if (Lyrics.Length != text.Length)
            {
                int maxLength = Lyrics.Length;
                int UpdateStart = maxLength, UpdateEnd = maxLength;
                {
                    // Finds the first differing prefix. UpdateStart is that index, and UpdateEnd
                    // grows until cutting [UpdateStart, UpdateEnd) from the longer text gives the
                    // shorter one, or the span is as long as the length difference when a part
                    // was replaced. For example, "abc" to "abXYc" gives start 2 and end 4.
                    for (int i = 1; i <= maxLength; i++)
                    {
                        // The new text is a prefix of the old, so everything from its end onward
                        // was deleted. "abcd" to "ab" gives start 2, end 4.
                        if (i > text.Length)
                        {
                            UpdateStart = i - 1;
                            UpdateEnd = this.Lyrics.Length;
                            break;
                        }
                        string left = Lyrics.Substring(0, i);
                        string right = text.Substring(0, i);

                        if (left != right)
                        {
                            UpdateStart = UpdateEnd = i - 1;
                            if (this.Lyrics.Length < text.Length)
                            {
                                while (true)
                                {
                                    string temp = text.Substring(0, UpdateStart) + text.Substring(UpdateEnd);
                                    // The length test ends the search when a part was replaced
                                    // rather than purely inserted or deleted.
                                    if (temp == this.Lyrics || temp.Length == this.Lyrics.Length)
                                        break;

                                    UpdateEnd++;
                                }
                            }
                            if (this.Lyrics.Length > text.Length)
                            {
                                while (true)
                                {
                                    // Deletion case: "abcd" to "ad" first differs at index 1, and
                                    // UpdateEnd grows to 3, so "bc" is the removed span.
                                    string temp = this.Lyrics.Substring(0, UpdateStart) + this.Lyrics.Substring(UpdateEnd);
                                    if (temp == text || temp.Length == text.Length)
                                        break;
                                    UpdateEnd++;
                                }
                            }
                            break;
                        }
                    }

                    // Insert branch. When the texts never differ within the old length, the insert
                    // is an append: start and end both equal the old length, so nothing shifts.
                    if (Lyrics.Length < text.Length)
                    {
                        foreach (Chord ch in lAccords)
                        {
                            // Chords at or after the insert point move right by the inserted
                            // length. With "abc" to "abXYc", a chord at 2 moves to 4.
                            if (ch.Position >= UpdateStart)
                            {
                                ch.Position += UpdateEnd - UpdateStart;
                            }
                        }
                        // Zero-based line index of the edit point: the number of '\n' before it.
                        int prevLine = text.Substring(0, UpdateStart).Split(new char[] { '\n' }).Length - 1;
                        string diff = text.Substring(UpdateStart, UpdateEnd - UpdateStart);
                        // Number of line breaks inside the inserted text; no break means no symbol
                        // line changes.
                        int addedLine = diff.Split(new char[] { '\n' }).Length - 1;
                        if (addedLine > 0)
                        {
                            foreach (MultiSymbol ms in lMS)
                            {
                                if (ms.StartLine < prevLine && ms.StartLine + ms.LinesCount > prevLine)
                                {
                                    ms.LinesCount += addedLine;
                                }
                                else if (ms.StartLine >= prevLine)
                                {
                                    ms.StartLine += addedLine;
                                    ms.EndLine += addedLine;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Deletion branch; this else runs only when the old text is longer, since
                        // equal lengths were skipped above.
                        List<Chord> removeChords = new List<Chord>();
                        foreach (Chord ch in lAccords)
                        {
                            // Chords inside the deleted span are removed. Chords after it move
                            // left by the span length.
                            if (ch.Position >= UpdateStart && ch.Position < UpdateEnd)
                            {
                                removeChords.Add(ch);
                            }
                            else if (ch.Position >= UpdateEnd)
                            {
                                ch.Position -= UpdateEnd - UpdateStart;
                            }
                        }
                        // Removal happens after the loop so the list being iterated is not changed
                        // mid-loop.
                        foreach (Chord ch in removeChords)
                        {
                            DeleteChord(ch);
                        }
                        // Line index and removed text are taken from the old lyrics, which still
                        // hold the deleted span.
                        int prevLine = Lyrics.Substring(0, UpdateStart).Split(new char[] { '\n' }).Length - 1;
                        string diff = Lyrics.Substring(UpdateStart, UpdateEnd - UpdateStart);
                        int removedLine = diff.Split(new char[] { '\n' }).Length - 1;
                        if (removedLine > 0)
                        {
                            foreach (MultiSymbol ms in lMS)
                            {
                                // A symbol starting on the edit line or within the removed lines
                                // is dropped entirely.
                                if (ms.StartLine == prevLine ||
                                    (ms.StartLine >= prevLine && ms.StartLine <= prevLine + removedLine) ||
                                    (ms.StartLine >= prevLine && ms.EndLine <= prevLine + removedLine))
                                {
                                    ms.RemoveFromDatabase();
                                }
                                else if (ms.StartLine < prevLine && ms.StartLine + ms.LinesCount > prevLine && (prevLine - ms.StartLine + removedLine <= ms.LinesCount - 1))
                                {
                                    // The symbol starts above the edit and still reaches beyond
                                    // the removed lines, so it shrinks by the number removed.
                                    ms.LinesCount -= removedLine;
                                }
                                else if (ms.StartLine < prevLine && ms.StartLine + ms.LinesCount > prevLine)
                                {
                                    // The symbol starts above the edit but the removal reaches its
                                    // end, so it is cut to end on the line before the edit.
                                    ms.EndLine = prevLine - 1;
                                }
                                else if (ms.StartLine >= prevLine)
                                {
                                    // A symbol below the edit moves up by the number of removed
                                    // lines.
                                    ms.StartLine -= removedLine;
                                    ms.EndLine -= removedLine;
                                }
                            }
                        }

                    }
                }
            }
            // The text is stored last because every step above reads the old Lyrics.
            this.Lyrics = text;
        }

        public static List<Chord> GetChordsByPosition(SongData songData, int startingPos, int endingPos)
        {
            List<Chord> lReturn = new List<Chord>();
            foreach (Chord ch in songData.Chords)
            {
                // Both bounds are inclusive, so a chord at exactly startingPos or endingPos is
                // returned.
                if (ch.Position >= startingPos && ch.Position <= endingPos)
                    lReturn.Add(ch);
            }
            return lReturn;
        }
        public SongDatabase SongDatabase()
        {
            return this.songDB;
        }
    }

    /// <summary>
    /// Holds one XmlDocument in memory. Paths are normalised, joined to BaseXPath, collapsed and
    /// then selected. Reading a missing value writes its default into the document.
    /// </summary>
    public class SettingsManager
    {
        /// <summary>
        /// Set whenever Set writes a node's text, including nodes created for defaults. Load and a
        /// successful write clear it, and Save writes only while it is set.
        /// </summary>
        private bool m_bXmlChanged;
        private string m_filename;
        private System.Xml.XmlDocument m_xmlDocument = new System.Xml.XmlDocument();
        /// <summary>
        /// Prefix joined to every path; kept ending in '/' by the BaseXPath setter.
        /// </summary>
        private string m_baseXPath = "";

        public SettingsManager(string filename)
        {
            m_filename = filename;
        }

        /// <summary>
        /// "/Settings" becomes "Settings/", so a later GetInt32("Window/Width") selects
        /// "Settings/Window/Width".
        /// </summary>
        public string BaseXPath
        {
            get
            {
                return m_baseXPath;
            }
            set
            {
                m_baseXPath = value;
                // An empty base path stays empty, so paths start at the document root.
                if (m_baseXPath.Length > 0)
                    CheckFixXPath(ref m_baseXPath);
                // Backslashes were already turned into '/' by CheckFixXPath, so this check sees
                // the normalised path.
                if (m_baseXPath.Length > 1 && m_baseXPath[m_baseXPath.Length - 1] != '/')
                    m_baseXPath += "/";
            }
        }

        public bool Load()
        {
            return Load(m_filename);
        }

        private bool Load(string filename)
        {
            bool bResult = false;
            try
            {
                // The file name is remembered, so the parameterless Save writes back to the loaded
                // file.
                m_filename = filename;
                m_bXmlChanged = false;
                // A null resolver stops the document from fetching external resources such as DTDs
                // while loading.
                m_xmlDocument.XmlResolver = null;
                m_xmlDocument.Load(filename);
                bResult = true;
            }
            catch (System.Xml.XmlException xmlexcep)
            {
                // Malformed XML propagates to the caller. Any other failure, such as a missing
                // file, returns false instead.
                throw xmlexcep;
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }

        public bool Save()
        {
            return Save(m_filename);
        }

        private bool Save(string filename)
        {
            if (filename != null)
            {
                try
                {
                    // An unchanged document is not written, yet the method still reports true.
                    if (m_bXmlChanged)
                    {
                        // Adds a UTF-8 declaration in front of the root when the document does not
                        // already start with one.
                        if (m_xmlDocument.FirstChild.NodeType != System.Xml.XmlNodeType.XmlDeclaration)
                        {
                            System.Xml.XmlDeclaration xmldecl = m_xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                            m_xmlDocument.InsertBefore(xmldecl, m_xmlDocument.DocumentElement);
                        }
                        m_xmlDocument.Save(filename);
                        m_bXmlChanged = false;
                    }
                }
                catch
                {
                    // Write errors are reported as false, and the changed flag stays set so a
                    // later Save tries again.
                    return false;
                }
                return true;
            }
            return false;
        }

        public bool GetBool(string xpath)
        {
            return GetBool(xpath, false);
        }

        public int GetInt32(string xpath)
        {
            return GetInt32(xpath, 0);
        }

        /// <summary>
        /// Reads XML setting.
        /// </summary>
        /// <param name="xpath">path to setting</param>
        /// <param name="defaultvalue">if xpath not found returns this setting</param>
        /// <returns>true or false</returns>
        public bool GetBool(string xpath, bool defaultvalue)
        {
            // A missing value gets the default written as "True" or "False", which bool.Parse
            // reads back. Any other stored text throws FormatException.
            return bool.Parse(Get(xpath, defaultvalue.ToString(), true));
        }

        /// <summary>
        /// Reads XML setting.
        /// </summary>
        /// <param name="xpath">path to setting</param>
        /// <param name="defaultvalue">if xpath not found returns this setting</param>
        /// <returns>int value</returns>
        public int GetInt32(string xpath, int defaultvalue)
        {
            // Stored text that is not an integer throws from int.Parse rather than falling back to
            // the default.
            return int.Parse(Get(xpath, defaultvalue.ToString(), true));
        }
        /// <summary>
        /// Reads XML setting.
        /// </summary>
        /// <param name="type">type of enum</param>
        /// <param name="xpath">path to setting</param>
        /// <param name="defaultValue">if xpath not found returns this setting</param>
        /// <returns></returns>
        public object GetEnum(Type type, string xpath, string defaultValue)
        {
            // The stored text must be a member name of the given enum type, or Enum.Parse throws.
            return Enum.Parse(type, Get(xpath, defaultValue, true));
        }

        /// <summary>
        /// Reads XML setting.
        /// </summary>
        /// <param name="xpath">path to setting</param>
        /// <returns>string setting</returns>
        public string GetString(string xpath)
        {
            return GetString(xpath, "");
        }

        /// <summary>
        /// Reads XML setting.
        /// </summary>
        /// <param name="xpath">path to setting</param>
        /// <returns>string setting</returns>
        public string GetString(string xpath, string defaultvalue)
        {
            return Get(xpath, defaultvalue, true);
        }

        public float GetFloat(string xpath)
        {
            return GetFloat(xpath, 0);
        }

        public float GetFloat(string xpath, float defaultvalue)
        {
            // ToString and Single.Parse both use the current culture, so values round-trip only
            // under the same culture.
            return Single.Parse(Get(xpath, defaultvalue.ToString(), true));
        }

        public void SetBool(string xpath, bool value)
        {
            Set(xpath, value.ToString());
        }

        public void SetString(string xpath, string value)
        {
            Set(xpath, value);
        }

        public void SetInt32(string xpath, int value)
        {
            Set(xpath, value.ToString());
        }

        public void SetFloat(string xpath, float value)
        {
            Set(xpath, value.ToString());
        }

        /// <summary>
        /// Reads string collection from XML.
        /// </summary>
        /// <param name="xpath">xpath</param>
        /// <returns>StringCollection</returns>
        public System.Collections.Specialized.StringCollection GetStringCollection(string xpath)
        {
            CheckFixXPath(ref xpath);
            System.Collections.Specialized.StringCollection scResult = null;
            try
            {
                // The joined path is collapsed, so a base ending in '/' plus a path with a leading
                // '/' still yields single slashes.
                System.Xml.XmlNodeList xmlNodeList = m_xmlDocument.SelectNodes(ClearXMLPath(m_baseXPath + xpath));
                if (xmlNodeList != null)
                {
                    scResult = new System.Collections.Specialized.StringCollection();
                    foreach (System.Xml.XmlNode xmlNode in xmlNodeList)
                    {
                        // One entry per matching node, holding its full inner text; no match gives
                        // an empty collection.
                        scResult.Add(xmlNode.InnerText);
                    }
                }
            }
            catch
            {
                // An XPath that fails to evaluate yields null rather than an empty collection.
                scResult = null;
            }
            return scResult;
        }

        /// <summary>
        /// Reads string collection from XML.
        /// </summary>
        /// <param name="xpath">xpath</param>
        /// <param name="readNodes">if true, reads child nodes of tags, instead of tag values</param>
        /// <returns>StringCollection</returns>
        public System.Collections.Specialized.StringCollection GetStringCollection(string xpath, bool readNodes)
        {
            CheckFixXPath(ref xpath);
            if (readNodes)
            {
                System.Collections.Specialized.StringCollection scResult = null;
                try
                {
                    System.Xml.XmlNodeList xmlNodeList = m_xmlDocument.SelectNodes(ClearXMLPath(m_baseXPath + xpath));
                    if (xmlNodeList != null)
                    {
                        scResult = new System.Collections.Specialized.StringCollection();
                        foreach (System.Xml.XmlNode xmlNode in xmlNodeList)
                        {
                            foreach (System.Xml.XmlNode childNode in xmlNode.ChildNodes)
                            {
                                // Names of the child nodes are collected, so a text child
                                // contributes "#text".
                                scResult.Add(childNode.Name);
                            }
                        }
                    }
                }
                catch
                {
                    scResult = null;
                }
                return scResult;
            }
            else
                return GetStringCollection(xpath);
        }

        private string Get(string xpath, string defaultvalue, bool bWriteIfNotExists)
        {
            CheckFixXPath(ref xpath);
            string tmp = defaultvalue;
            System.Xml.XmlNode xmln = null;
            try
            {
                // Empty or missing defaults are returned as given, since tmp starts as the
                // default.
                xmln = m_xmlDocument.SelectSingleNode(ClearXMLPath(m_baseXPath + xpath));
                if (xmln != null)
                {
                    tmp = xmln.InnerText;
                }
            }
            catch (Exception excep)
            {
                throw excep;
            }
            if (xmln == null)
            {
                // A read of a missing setting creates its element and stores the default via Set,
                // which marks the document changed so the next Save writes it.
                if (bWriteIfNotExists)
                    CreateNodeInternal(xpath, defaultvalue);
            }
            return tmp;
        }

        static private string ClearXMLPath(string st)
        {
            do
            {
                // Each Replace halves runs of slashes, so the loop repeats: "a///b" becomes "a//b"
                // and then "a/b".
                st = st.Replace("//", "/");
            }
            while (st.IndexOf("//") != -1);
            return st;
        }
        private void Set(string xpath, string value)
        {
            CheckFixXPath(ref xpath);
            System.Xml.XmlNode xmln = null;
            try
            {
                // A path that fails to evaluate is swallowed by the empty catch and treated as
                // missing.
                xmln = m_xmlDocument.SelectSingleNode(ClearXMLPath(m_baseXPath + xpath));
                if (xmln != null)
                {
                    m_bXmlChanged = true;
                    xmln.InnerText = value;
                }
            }
            catch { }
            if (xmln == null)
            {
                // Missing nodes are built along the whole path; the helper then calls Set again,
                // which now finds the node.
                CreateNodeInternal(xpath, value);
            }
        }

        private void CreateNodeInternal(string xpath, string value)
        {
            CreateNodeInternal(xpath);
            Set(xpath, value);
        }

        private void CheckFixXPath(ref string xpath)
        {
            // Strips only one leading '/'. A lone "/" is kept because of the length check.
            if (xpath.Length > 1 && xpath[0] == '/')
                xpath = xpath.Remove(0, 1);

            do
            {
                xpath = xpath.Replace("\\", "/");
            } while (xpath.IndexOf("\\") != -1);

            // An empty path is replaced by a fixed element name, so every call has a node to
            // select or create.
            if (xpath.Length == 0)
                xpath = "Untitled_Node";
        }

        private void CreateNodeInternal(string xpath)
        {
            CheckFixXPath(ref xpath);
            try
            {
                // A null root makes the recursive helper start at the document itself, with the
                // base path already joined.
                CreateNodeInternal((System.Xml.XmlNode)null, ClearXMLPath(m_baseXPath + xpath));
            }
            catch (Exception excep)
            {
                throw excep;
            }
        }

        private void CreateNodeInternal(System.Xml.XmlNode xmlRootNode, string xpath)
        {
            CheckFixXPath(ref xpath);
            if (xmlRootNode == null) { xmlRootNode = m_xmlDocument; }
            int i;
            // Last segment: it is created under the current node unless a matching child already
            // exists.
            if ((i = xpath.IndexOf('/')) == -1 && xpath.Length != 0)
            { // If there is no '/' char
                System.Xml.XmlNode xmln = xmlRootNode.SelectSingleNode(xpath);
                if (xmln == null)
                {
                    xmln = m_xmlDocument.CreateNode(System.Xml.XmlNodeType.Element, xpath, null);
                    // When the current node is the document, AppendChild fails if a different root
                    // element already exists, because an XmlDocument allows only one root. All
                    // paths must therefore share the first segment.
                    xmlRootNode.AppendChild(xmln);
                }
            }
            else if (i != -1)
            { // If node incorrect
                // Splits off the first segment. It is found or created under the current node, and
                // the rest of the path recurses beneath it.
                string sSearchPath = xpath.Substring(0, i);
                string sRestPath = xpath.Substring(i + 1);
                System.Xml.XmlNode xmln = xmlRootNode.SelectSingleNode(sSearchPath);
                if (xmln == null)
                {
                    xmln = m_xmlDocument.CreateNode(System.Xml.XmlNodeType.Element, sSearchPath, null);
                    xmlRootNode.AppendChild(xmln);
                }
                CreateNodeInternal(xmln, sRestPath);
            }
        }
    }
}
