/*
 * Keeps a song library in a DataSet of Song, Accord, MultiSymbol and tmpAccord tables and persists
 * it by binary-serializing the whole object, encrypting the bytes with EncHelper and writing them
 * to FilePath; LoadFile reverses this and keeps only the loaded DataSet. The current song and a
 * recent-songs list, held in SettingsManager as "<id>" tokens, drive opening, creating and
 * deleting. SaveFile, DeleteCurrentSong and TakeSnap read the current song, so one must be opened
 * or created first. Undo and redo go through SongUndoRedo, which only a successful LoadFile
 * creates.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using SecureLib;

namespace nsSongData
{
    /// <summary>
    /// Fields marked NonSerialized stay out of the file and keep their live values after Load,
    /// because Load copies only the DataSet across.
    /// </summary>
    [Serializable]
    public class SongDatabase
    {
        [NonSerialized] private SettingsManager settingsManager;
        [NonSerialized] private SongUndoRedo sUndoRedo;
        /// <summary>
        /// Set once the undo stack holds more than one snapshot and cleared by SaveFile and
        /// LoadFile; HasChanges counts it as an unsaved change even when the DataSet has none.
        /// </summary>
        [NonSerialized] private bool bIsDirtyUndoRedo;

        #region Events

        /// <summary>
        /// Backing delegate of OnSongEvent; CreateSong swaps it out and back, and NonSerialized
        /// keeps subscribers out of the saved file.
        /// </summary>
        [NonSerialized]
        public SongEvent SongEventHandler = null;
        public delegate void SongEvent(object sender, SongData songData, eSongEventKind evKind);
        public event SongEvent OnSongEvent
        {
            add { SongEventHandler += value; }
            remove { SongEventHandler -= value; }
        }
        public enum eSongEventKind
        {
            Save = 0,
            Open,
            Create,
            Change,
            Delete,
            UndoRedo
        }

        /// <summary>
        /// Calls every subscriber synchronously with this database as sender, then runs a
        /// generation-0 collection; with no subscribers nothing happens, not even the collection.
        /// </summary>
        internal void FireSongEvent(SongData songData, eSongEventKind evKind)
        {
            if (SongEventHandler != null)
            {
                SongEventHandler(this, songData, evKind);
                GC.Collect(0);
            }
        }


        [NonSerialized]
        public CheckCanUndoRedo CheckCanUndoRedoHandler = null;
        public delegate void CheckCanUndoRedo(object sender, bool canUndo, bool canRedo);
        public event CheckCanUndoRedo OnCheckCanUndoRedo
        {
            add { CheckCanUndoRedoHandler += value; }
            remove { CheckCanUndoRedoHandler -= value; }
        }

        /// <summary>
        /// Last pair reported to CheckCanUndoRedo subscribers; null until the first report, so the
        /// first call with a subscriber always fires.
        /// </summary>
        private bool? prevCanUndo = null;
        private bool? prevCanRedo = null;
        /// <summary>
        /// Reports only when either flag differs from the last reported pair, so (true, false) sent
        /// twice fires once.
        /// </summary>
        internal void FireCheckCanUndoRedo(bool canUndo, bool canRedo)
        {
            if (CheckCanUndoRedoHandler != null)
            {
                if (!prevCanUndo.HasValue || prevCanUndo.Value != canUndo 
                    || !prevCanRedo.HasValue || prevCanRedo.Value != canRedo)
                {
                    prevCanUndo = canUndo;
                    prevCanRedo = canRedo;
                    CheckCanUndoRedoHandler(this, canUndo, canRedo);
                }
            }
        }
        #endregion

        #region Properties
        public string FilePath { get { return filePath; } set { filePath = value; } }
        public int Length 
        { 
            get
            {
                int i = 0;
                foreach (DataRow row in dsSongDB.Tables["Song"].Rows)
                {
                    i++;
                }
                return i;
            }
        }
        #endregion

        /// <summary>
        /// Callback used by SavePolitely: Yes saves, No discards the edits and reloads the file,
        /// and any other result cancels the pending operation.
        /// </summary>
        public delegate ConfirmationResult SaveSongChanges(string text, string Caption);

        #region Members

        /// <summary>
        /// Schema version of this build; it is serialized with the data, and Encaptulate upgrades a
        /// loaded dataset whose stored version is lower.
        /// </summary>
        private int version = 1;
        private DataSet dsSongDB = new DataSet();

        private int MaxLastOpenedSongs = 5;

        /// <summary>
        /// ID and title of the song being edited; null until a song is opened or created, and
        /// members reading its Value throw while it is null.
        /// </summary>
        private KeyValuePair<int, string>? currentOpennedSong = null;

        private String filePath = "";

        /// <summary>
        /// Song whose history is on the undo stack; -1 means none yet, so the first TakeSnap always
        /// clears the stack.
        /// </summary>
        private int prevSongID = -1;

        #endregion

        public SongDatabase(SettingsManager settingsManager)
        {
            this.settingsManager = settingsManager;
            CreateDBSchema(ref dsSongDB);
        }

        /// <summary>
        /// Also used by ExportSongs for a blank copy. Song_Accords ties Accord.SongID to Song.ID,
        /// so chord rows need an existing song, while MultiSymbol has no relation and its SongID
        /// goes unchecked. tmpAccord takes Accord's columns only and no relation, which lets the
        /// change-tracking methods detach it.
        /// </summary>
        private static void CreateDBSchema(ref DataSet ds)
        {
            ds.Clear();
            ds.Tables.Clear();

            DataTable Song = new DataTable("Song");
            ds.Tables.Add(Song);

            Song.Columns.Add(new DataColumn("ID", typeof(int)));
            // IDs start from the column's default seed of 0 and step by 1, so rows are added with
            // a null ID that is read back afterwards.
            Song.Columns[0].AutoIncrement = true;
            Song.Columns.Add(new DataColumn("Title", typeof(string)));
            Song.Columns.Add(new DataColumn("Author", typeof(string)));
            Song.Columns.Add(new DataColumn("Composer", typeof(string)));
            Song.Columns.Add(new DataColumn("Artist", typeof(string)));
            Song.Columns.Add(new DataColumn("Kind", typeof(string)));
            Song.Columns.Add(new DataColumn("Lyrics", typeof(string)));

            DataTable Accord = new DataTable("Accord");
            ds.Tables.Add(Accord);

            Accord.Columns.Add(new DataColumn("SongID", typeof(int)));
            Accord.Columns.Add(new DataColumn("Note", typeof(string)));
            Accord.Columns.Add(new DataColumn("Bass", typeof(string)));
            Accord.Columns.Add(new DataColumn("Symbol", typeof(string)));
            Accord.Columns.Add(new DataColumn("Position", typeof(int)));
            Accord.Columns.Add(new DataColumn("IsTemporary", typeof(bool)));

            DataTable MultiSymbol = new DataTable("MultiSymbol");
            ds.Tables.Add(MultiSymbol);

            MultiSymbol.Columns.Add(new DataColumn("SongID", typeof(int)));
            MultiSymbol.Columns.Add(new DataColumn("Value", typeof(int)));
            MultiSymbol.Columns.Add(new DataColumn("StartLine", typeof(int)));
            MultiSymbol.Columns.Add(new DataColumn("EndLine", typeof(int)));

            DataTable tAccord = Accord.Clone();
            tAccord.TableName = "tmpAccord";
            ds.Tables.Add(tAccord);

            DataRelation dRel = new DataRelation("Song_Accords", Song.Columns["ID"], Accord.Columns["SongID"]);
            ds.Relations.Add(dRel);

            //Upgrade to the newest version
            DBSchemaV(1, ref ds);
        }

        /// <summary>
        /// Applies the schema change for one version number and ignores unknown numbers;
        /// CreateDBSchema and Encaptulate both go through here.
        /// </summary>
        private static void DBSchemaV(int version, ref DataSet ds)
        {
            switch (version)
            {
                case 1:
                    DBSchemaV1(ref ds); break;
            }
        }

        /// <summary>
        /// Adds UserID, a Guid column left empty on new rows, including rows added with shorter
        /// value arrays as in AddSong.
        /// </summary>
        private static void DBSchemaV1(ref DataSet ds)
        {
            DataTable SongTable = ds.Tables["song"];
            SongTable.Columns.Add(new DataColumn("UserID", typeof(Guid)));
            SongTable.Columns["UserID"].DefaultValue = null;
        }

        /// <summary>
        /// Marks the freshly loaded data as unchanged, so HasChanges measures from the file's
        /// state, and only then builds the undo helper over dsSongDB.
        /// </summary>
        private void InitializeObject()
        {
            dsSongDB.AcceptChanges();

            sUndoRedo = new SongUndoRedo(dsSongDB);
        }

        /// <summary>
        /// The null ID lets the column assign one, which then keys every Accord and MultiSymbol
        /// row. Values follow column order, so Writer lands in Author; chords are stored with
        /// IsTemporary false.
        /// </summary>
        public void AddSong(SongData sd)
        {
            DataRow newRow = dsSongDB.Tables["Song"].Rows.Add
                (new object[] { null, sd.Title, sd.Writer, sd.Composer, sd.Artist, sd.Kind, sd.Lyrics });

            int songID = (int)newRow["ID"];

            foreach (Chord chord in sd.Chords)
            {
                dsSongDB.Tables["Accord"].Rows.Add
                    (new object[] { songID, chord.Note.ToString(), chord.Bass.ToString(),
                        chord.Symbol, chord.Position, false });
            }

            foreach (MultiSymbol ms in sd.MultiSymbols)
            {
                dsSongDB.Tables["MultiSymbol"].Rows.Add
                    (new object[] { songID, ms.Value, ms.StartLine, ms.EndLine });
            }
        }

        private void Save(ref MemoryStream ms)
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(ms, this);
        }

        /// <summary>
        /// Reads a complete SongDatabase from the stream but keeps only its DataSet, upgraded
        /// through Encaptulate; this instance's settings, subscribers and undo state are untouched.
        /// </summary>
        public void Load(MemoryStream ms)
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SongFileBinder(typeof(SongDatabase), typeof(DataSet), typeof(Version),
                typeof(KeyValuePair<int, string>));
            Encaptulate((SongDatabase)bf.Deserialize(ms));
        }

        /// <summary>
        /// If reopening the latest song throws for any reason, such as an empty recent list, an
        /// untitled song is created and saved and the save result is returned.
        /// </summary>
        public bool CustomActionForSong(out string error)
        {
            error = "";
            try
            {
                OpenLastSong();
            }
            catch
            {
                CreateSong();
                return SaveFile(out error);
            }

            return true;
        }

        /// <summary>
        /// Returns false only when the user chose to save and SaveFile failed, with error set.
        /// Declining reloads the file, dismissing sets e.Cancel, and without changes no dialog is
        /// shown.
        /// </summary>
        public bool SavePolitely(SaveSongChanges saveChangesDialog, string Text, string Caption, System.ComponentModel.CancelEventArgs e, out string error)
        {
            error = "";

            if (HasChanges())
            {
                ConfirmationResult result = saveChangesDialog(Text, Caption);

                switch (result)
                {
                    case ConfirmationResult.Yes:
                        AcceptChanges();
                        return SaveFile(out error);
                    case ConfirmationResult.No:
                        RejectChanges(); LoadFile();
                        break;
                    default:
                        e.Cancel = true;
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Needs FilePath and an opened song, and refuses an empty title, which includes a current
        /// song no longer in the table. Pending changes are accepted before writing; success clears
        /// the undo dirty flag and fires Save with no song.
        /// </summary>
        public bool SaveFile(out string error)
        {
            if (filePath == "")
                throw new Exception("Database file path is null");

            GC.Collect(0);
            error = "";

            if (GetSongTitle(currentOpennedSong.Value.Key) == "")
            {
                error = "Need to set a title for the song";
                return false;
            }

            AcceptChanges();

            MemoryStream ms = new MemoryStream();

            try
            {
                Save(ref ms);
            }
            catch (OutOfMemoryException)
            {
                error = "This version supports limited number of songs due to memory issues," +
                    " please check if a newer version exist that fix this problem at www.songapp.example";
                return false;
            }

            // The whole serialized object is encrypted as one block, matching LoadFile, which
            // reads the entire file and decrypts it in one call.
            byte[] fileBytes = ms.ToArray();
            
            byte[] encryptedFileBytes = EncHelper.Encrypt(fileBytes);


            FileStream fs = null;

            try
            {
                fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                fs.Write(encryptedFileBytes, 0, encryptedFileBytes.Length);
            }
            catch (Exception e)
            {
                if (fs != null) fs.Close();
                error = e.Message;
                return false;
            }

            fs.Close();
            fs.Dispose();

            ms.Close();
            ms.Dispose();

            bIsDirtyUndoRedo = false;

            GC.Collect(0);

            FireSongEvent(null, eSongEventKind.Save);

            return true;
        }

        /// <summary>
        /// A missing file is created by saving the current data; out-of-memory and any other
        /// failure come back as a message with false.
        /// </summary>
        public bool LoadSafe(out string error)
        {
            error = "";

            GC.Collect(0);

            try
            {
                LoadFile(); GC.Collect(0);
            }
            catch (OutOfMemoryException)
            {
                error = "This version supports limited number of songs due to memory issues," +
                    " please check if a newer version exist that fix this problem at www.songapp.example";
                return false;
            }
            catch (FileNotFoundException)
            {
                return SaveFile(out error);
            }
            catch (Exception e)
            {
                // A file that is there but does not load is left as it is.
                error = e.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// A CryptographicException from the try block surfaces as NotExpectedFileException, other
        /// errors propagate, and both streams are closed either way.
        /// </summary>
        private void LoadFile()
        {
            if (filePath == "")
                throw new Exception("Database file path is null");

            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            MemoryStream ms = null;

            byte[] encryptedFileBytes = new byte[fs.Length];

            try
            {
                fs.Read(encryptedFileBytes, 0, (int)fs.Length);

                byte[] fileBytes = DecHelper.Decrypt(encryptedFileBytes);
                
                ms = new MemoryStream(fileBytes);
                Load(ms);

                InitializeObject();
            }
            catch(System.Security.Cryptography.CryptographicException ce)
            {
                throw new NotExpectedFileException("cryptographic error", ce);
            }
            finally
            {
                fs.Close();
                if (ms != null)
                {
                    ms.Close(); ms.Dispose();
                }
            }

            bIsDirtyUndoRedo = false;
        }

        /// <summary>
        /// Applies each missing schema step in order from the stored version up to this build's,
        /// then replaces dsSongDB; with both at 1 the loop runs no step.
        /// </summary>
        private void Encaptulate(SongDatabase sDB)
        {
            for (int i = sDB.version + 1; i <= version; i++)
            {
                DBSchemaV(i, ref sDB.dsSongDB);
            }

            dsSongDB = sDB.dsSongDB;
        }

        /// <summary>
        /// Returns the smallest positive number unused by "Untitled N" titles, skipping non-numeric
        /// suffixes; "Untitled 1", "Untitled 02" and "Untitled 4" give {1, 2, 4}, so the result is
        /// 3.
        /// </summary>
        private int UntitledNo()
        {
            List<int> Numbers = new List<int>();

            foreach (DataRow row in dsSongDB.Tables["Song"].Rows)
            {
                string title = (string)row["Title"];
                if (title.StartsWith("Untitled "))
                {
                    try
                    {
                        int num = Convert.ToInt32(title.Replace("Untitled ", ""));
                        Numbers.Add(num);
                    }
                    catch { }
                }
            }

            int i = 1;
            while (true)
            {
                if (Numbers.Contains(i)) i++;
                else break;
            }

            return i;
        }

        public KeyValuePair<int, string>? GetLastOpenedSong()
        {
            return currentOpennedSong;
        }

        /// <summary>
        /// For "&lt;3&gt;&lt;7&gt;", splitting on '&gt;' gives "&lt;3", "&lt;7" and an empty token;
        /// '&lt;' becomes a space, which int.TryParse accepts, and the empty token is skipped. IDs
        /// with no song or an empty title are dropped, keeping stored order, oldest first.
        /// </summary>
        public List<KeyValuePair<int, string>> GetLastOpenedSongs()
        {
            List<KeyValuePair<int, string>> lastOpenedSongs = new List<KeyValuePair<int, string>>();

            string str = settingsManager.GetString("SongDatabase/LastOpenedSongs");

            string[] strTokens = str.Split(new char[]{'>'});
            foreach (string strtoken in strTokens)
            {
                string repToken = strtoken.Replace('<', ' ');
                int num;
                if (int.TryParse(repToken, out num))
                {
                    string name = GetSongTitle(num);
                    if (String.IsNullOrEmpty(name) == false)
                    {
                        lastOpenedSongs.Add(new KeyValuePair<int, string>(num, name));
                    }
                }
            }

            return lastOpenedSongs;
        }

        /// <summary>
        /// Matches the whole "&lt;id&gt;" token, so id 1 does not match an anchor stored for 11.
        /// </summary>
        public bool IsLastOpenedSongAnchored(int id)
        {
            string anchors = settingsManager.GetString("SongDatabase/LastOpenedSongsAnchors");
            return anchors.Contains("<" + id + ">");
        }

        /// <summary>
        /// Changes the string only when the state differs, so repeated calls leave one copy, then
        /// saves the settings at once.
        /// </summary>
        public void SetLastOpenedSongAnchor(int id, bool bAnchor)
        {
            string smallToken = "<" + id + ">";
            string anchors = settingsManager.GetString("SongDatabase/LastOpenedSongsAnchors");

            if (anchors.Contains(smallToken) && bAnchor == false)
            {
                anchors = anchors.Replace(smallToken, "");
            }
            else if (!anchors.Contains(smallToken) && bAnchor == true)
            {
                anchors += smallToken;
            }

            settingsManager.SetString("SongDatabase/LastOpenedSongsAnchors", anchors);
            settingsManager.Save();
        }

        /// <summary>
        /// A listed ID stays where it is rather than moving to the end; listed titles are never
        /// empty, so a null Value from Find means absent. With five listed, the first unanchored
        /// entry is evicted; if all are anchored the new ID is not recorded. Callers save the
        /// settings.
        /// </summary>
        private void AddLastOpenedSong(int id)
        {
            List<KeyValuePair<int, string>> lastOpenedSongs = GetLastOpenedSongs();

            KeyValuePair<int, string> item = lastOpenedSongs.Find(f => f.Key == id);
            if (item.Value != null) return;

            if (lastOpenedSongs.Count >= MaxLastOpenedSongs)
            {
                for (int i = 0; i < lastOpenedSongs.Count; i++)
                {
                    if (IsLastOpenedSongAnchored(lastOpenedSongs[i].Key) == false)
                    {
                        lastOpenedSongs.RemoveAt(i);
                        break;
                    }
                }
            }

            if (lastOpenedSongs.Count < MaxLastOpenedSongs)
            {
                string str = "";
                foreach (KeyValuePair<int, string> los in lastOpenedSongs)
                {
                    str += "<" + los.Key + ">";
                }

                str += "<" + id + ">";

                settingsManager.SetString("SongDatabase/LastOpenedSongs", str);
            }
        }

        /// <summary>
        /// Throws unless exactly one row has this ID, then sets the current song, records it as
        /// recent, persists settings and fires Open.
        /// </summary>
        public void OpenSongData(int ID)
        {
            DataRow[] dr = dsSongDB.Tables["Song"].Select(String.Format("ID = {0}", ID));

            if (dr.Length > 1)
                throw new Exception("How about some Uniqueness?");

            if (dr.Length == 0)
                throw new Exception("The Song does not exist");

            currentOpennedSong = new KeyValuePair<int, string>((int)(dr[0])["ID"], (string)(dr[0])["Title"]);
            AddLastOpenedSong((int)(dr[0])["ID"]);
            settingsManager.Save();

            FireSongEvent(new SongData(this, dr[0]), eSongEventKind.Open);
        }

        /// <summary>
        /// Throws when the recent list is empty or its last song is gone; CustomActionForSong
        /// relies on these throws to fall back to a new song.
        /// </summary>
        public void OpenLastSong()
        {
            List<KeyValuePair<int, string>> lastOpenedSongs = GetLastOpenedSongs();
            if (lastOpenedSongs.Count == 0)
                throw new Exception("No songs in database");

            // New songs are added at the end of the list: the last one is the latest.
            int lastKey = lastOpenedSongs[lastOpenedSongs.Count - 1].Key;

            DataRow[] dr = dsSongDB.Tables["Song"].Select(String.Format("ID = {0}", lastKey));

            if (dr.Length > 1)
                throw new Exception("How about some Uniqueness?");

            SongData sd = null;

            if (dr.Length == 1)
            {
                sd = new SongData(this, dr[0]);
            }
            else if (dr.Length > 1)
            {
                sd = new SongData(this, dsSongDB.Tables["Song"].Rows[0]);
            }
            else throw new Exception("Last opened song is missing");

            currentOpennedSong = new KeyValuePair<int, string>(sd.ID, sd.Title);
            AddLastOpenedSong(sd.ID);
            settingsManager.Save();

            FireSongEvent(sd, eSongEventKind.Open);
        }

        /// <summary>
        /// After removal, reopens the latest remaining recent song or creates one; the deleted ID
        /// drops out because GetLastOpenedSongs skips IDs without a title.
        /// </summary>
        public void DeleteCurrentSong()
        {
            RemoveSong(currentOpennedSong.Value.Key);
            FireSongEvent(null, eSongEventKind.Delete);

            string error;
            CustomActionForSong(out error);
        }

        /// <summary>
        /// Returns false for the current song, which only DeleteCurrentSong removes; throws when no
        /// song is open or the ID does not exist.
        /// </summary>
        public bool DeleteSong(int ID)
        {
            if (currentOpennedSong.Value.Key == ID)
                return false;

            RemoveSong(ID);

            return true;
        }

        /// <summary>
        /// All matches are gathered first and the ID is checked before any row is touched; child
        /// rows go before the song row.
        /// </summary>
        private void RemoveSong(int ID)
        {
            DataRow[] droAc = dsSongDB.Tables["Accord"].Select(String.Format("SongID = {0}", ID));
            DataRow[] droMS = dsSongDB.Tables["MultiSymbol"].Select(String.Format("SongID = {0}", ID));
            DataRow[] dr = dsSongDB.Tables["Song"].Select(String.Format("ID = {0}", ID));

            if (dr.Length > 1)
                throw new Exception("How about some Uniqueness?");

            if (dr.Length == 0)
                throw new Exception("No song exist with this ID = " + ID);

            foreach (DataRow rowAc in droAc)
            {
                dsSongDB.Tables["Accord"].Rows.Remove(rowAc);
            }

            foreach (DataRow rowMS in droMS)
            {
                dsSongDB.Tables["MultiSymbol"].Rows.Remove(rowMS);
            }

            dsSongDB.Tables["Song"].Rows.Remove(dr[0]);
        }

        public void CreateSong()
        {
            CreateSong("Untitled " + UntitledNo(), "", "", "", "");
        }

        /// <summary>
        /// The empty value array leaves every column at its default with ID assigned. Subscribers
        /// are detached while the row is filled and saved, so SaveFile's Save event reaches nobody;
        /// only Create is delivered afterwards.
        /// </summary>
        public void CreateSong(string title, string artist, string author, string composer, string kind)
        {
            if (title == "")
                throw new Exception("Song title cannot be null");

            var onSongEvent = SongEventHandler;
            SongEventHandler = null;
            SongData sd = new SongData(this, dsSongDB.Tables["Song"].Rows.Add(new object[] { }));
            sd.Title = title;
            sd.Artist = artist;
            sd.Writer = author;
            sd.Composer = composer;
            sd.Kind = kind;

            currentOpennedSong = new KeyValuePair<int, string>(sd.ID, sd.Title);
            AddLastOpenedSong(sd.ID);
            settingsManager.Save();

            string error;
            SaveFile(out error);

            SongEventHandler = onSongEvent;
            FireSongEvent(sd, eSongEventKind.Create);
        }

        /// <summary>
        /// Returns an empty string when no row has this ID; GetLastOpenedSongs and SaveFile treat
        /// that as a missing song.
        /// </summary>
        public string GetSongTitle(int ID)
        {
            DataRow[] dr = dsSongDB.Tables["Song"].Select(String.Format("ID = {0}", ID));

            if (dr.Length > 1)
                throw new Exception("How about some Uniqueness?");

            DataRow row = null;

            if (dr.Length == 1)
            {
                row = dr[0];
            }
            else if (dr.Length > 1)
            {
                row = dsSongDB.Tables["Song"].Rows[0];
            }
            else return String.Empty;
            
            return row["Title"].ToString();
        }

        public List<KeyValuePair<int, string>> GetAllSongTitles()
        {
            List<KeyValuePair<int, string>> OutputList = new List<KeyValuePair<int, string>>();

            foreach (DataRow row in dsSongDB.Tables["Song"].Rows)
            {
                OutputList.Add(new KeyValuePair<int, string>((int)row["ID"], (string)row["Title"]));
            }

            return OutputList;
        }

        public List<string> GetAllSongSpecificInfo(string Info)
        {
            List<string> OutputList = new List<string>();

            foreach (DataRow row in dsSongDB.Tables["Song"].Rows)
            {
                OutputList.Add((string)row[Info]);
            }

            return OutputList;
        }

        /// <summary>
        /// Selected songs get fresh IDs counting from the seed in a new DataSet of the same schema;
        /// ["3", "7"] becomes the filter "ID in (3, 7)". Temporary chords are left out, and an
        /// empty list returns the bare schema.
        /// </summary>
        public DataSet ExportSongs(List<string> songIDs)
        {
            DataSet songs = new DataSet();
            CreateDBSchema(ref songs);

            if (songIDs.Count == 0) return songs;

            string strSelect = String.Join(", ", songIDs.ToArray());
            DataRow[] rows = dsSongDB.Tables["Song"].Select(String.Format("ID in ({0})", strSelect));

            foreach (DataRow row in rows)
            {
               DataRow newRow = songs.Tables["Song"].Rows.Add(new object[]{ 
                    null, row["Title"].ToString(), row["Author"], 
                    row["Composer"], row["Artist"], row["Kind"], row["Lyrics"]});

                int songID = (int)newRow["ID"];

                DataRow[] rowsAC = dsSongDB.Tables["Accord"].Select(String.Format("SongID = {0} and IsTemporary = 0", row["ID"]));

                foreach (DataRow rowAC in rowsAC)
                {
                    songs.Tables["Accord"].Rows.Add
                        (new object[] { songID, rowAC["Note"], rowAC["Bass"], 
                        rowAC["Symbol"], rowAC["Position"], false });
                }

                DataRow[] rowMS = dsSongDB.Tables["MultiSymbol"].Select(String.Format("SongID = {0}", row["ID"]));

                foreach (DataRow row2 in rowMS)
                {
                    songs.Tables["MultiSymbol"].Rows.Add
                        (new object[] { songID, row2["Value"], 
                        row2["StartLine"], row2["EndLine"] });
                }
            }

            return songs;
        }

        /// <summary>
        /// Each song gets a new local ID, with its chords and multi-symbols re-keyed from the
        /// source ID; one Create event follows the whole batch.
        /// </summary>
        public void ImportSongs(DataSet ds)
        {

            foreach (DataRow row in ds.Tables["Song"].Rows)
            {
                DataRow newRow = dsSongDB.Tables["Song"].Rows.Add(new object[]{ 
                    null, row["Title"].ToString(), row["Author"], 
                    row["Composer"], row["Artist"], row["Kind"], row["Lyrics"]});

                int songID = (int)newRow["ID"];

                DataRow[] rowsAC = ds.Tables["Accord"].Select(String.Format("SongID = {0}", row["ID"]));

                foreach (DataRow rowAC in rowsAC)
                {
                    dsSongDB.Tables["Accord"].Rows.Add
                        (new object[] { songID, rowAC["Note"], rowAC["Bass"], 
                        rowAC["Symbol"], rowAC["Position"], false });
                }

                DataRow[] rowMS = ds.Tables["MultiSymbol"].Select(String.Format("SongID = {0}", row["ID"]));

                foreach (DataRow row2 in rowMS)
                {
                    dsSongDB.Tables["MultiSymbol"].Rows.Add
                        (new object[] { songID, row2["Value"], 
                        row2["StartLine"], row2["EndLine"] });
                }
            }

            FireSongEvent(null, eSongEventKind.Create);
        }

        /// <summary>
        /// An empty current song reports no changes, so blank songs never prompt. Otherwise
        /// tmpAccord is detached so its edits do not count, and undo activity since the last save
        /// counts too.
        /// </summary>
        private bool HasChanges()
        {
            KeyValuePair<int, string>? lastOpened = GetLastOpenedSong();
            if (lastOpened.HasValue)
            {
                DataRow[] rows = dsSongDB.Tables["Song"].Select(String.Format("ID = {0}", GetLastOpenedSong().Value.Key));
                if (rows.Length > 1)
                    throw new Exception("How about some Uniqueness?");

                if (rows.Length == 1)
                {
                    SongData sdNew = new SongData(this, rows[0]);
                    if (sdNew.IsEmpty) return false;
                }
            }

            DataTable newAc = dsSongDB.Tables["tmpAccord"];
            dsSongDB.Tables.Remove(newAc);

            var returnValue = dsSongDB.HasChanges();

            dsSongDB.Tables.Add(newAc);

            return returnValue || bIsDirtyUndoRedo;
        }

        /// <summary>
        /// tmpAccord is detached first, so its pending state survives while every other table is
        /// committed.
        /// </summary>
        private void AcceptChanges()
        {
            DataTable newAc = dsSongDB.Tables["tmpAccord"];
            dsSongDB.Tables.Remove(newAc);

            dsSongDB.AcceptChanges();

            dsSongDB.Tables.Add(newAc);
        }

        /// <summary>
        /// Rolls back every table but tmpAccord to the last accepted state.
        /// </summary>
        private void RejectChanges()
        {
            DataTable newAc = dsSongDB.Tables["tmpAccord"];
            dsSongDB.Tables.Remove(newAc);

            dsSongDB.RejectChanges();

            dsSongDB.Tables.Add(newAc);
        }

        public DataRow[] SelectSongTable(string p)
        {
            return dsSongDB.Tables["Song"].Select(p);
        }

        /// <summary>
        /// Does nothing before a load has created the undo helper. Switching songs clears the stack
        /// so histories never mix, and subscribers hear of undo availability only when it changes.
        /// </summary>
        public void TakeSnap()
        {
            if (sUndoRedo == null) return;

            sUndoRedo.songID = GetLastOpenedSong().Value.Key;

            if (prevSongID != sUndoRedo.songID)
            {
                prevSongID = sUndoRedo.songID;
                sUndoRedo.ClearStack();
            }

            sUndoRedo.TakeSnap();
            if (sUndoRedo.Count > 1) bIsDirtyUndoRedo = true;

            FireCheckCanUndoRedo(this.CanUndo(), this.CanRedo());
        }

        /// <summary>
        /// Pending edits outside tmpAccord are snapshotted first, so the current state is on the
        /// stack before stepping back.
        /// </summary>
        public void Undo()
        {
            DataTable newAc = dsSongDB.Tables["tmpAccord"];
            dsSongDB.Tables.Remove(newAc);
            bool hasChanges = dsSongDB.HasChanges();
            dsSongDB.Tables.Add(newAc);

            if(hasChanges)
                TakeSnap();

            sUndoRedo.Undo();
            FireCheckCanUndoRedo(this.CanUndo(), this.CanRedo());
            FireSongEvent(null, eSongEventKind.UndoRedo);
        }

        public void Redo()
        {
            sUndoRedo.Redo();
            FireCheckCanUndoRedo(this.CanUndo(), this.CanRedo());
            FireSongEvent(null, eSongEventKind.UndoRedo);
        }

        public bool CanUndo()
        {
            return sUndoRedo.CanUndo();
        }

        public bool CanRedo()
        {
            return sUndoRedo.CanRedo();
        }

        /// <summary>
        /// Copies the file beside itself with every "Database" in the path replaced, overwriting an
        /// earlier backup; Songs\Database.bin becomes Songs\DatabaseBackUp.bin. Any failure is
        /// ignored.
        /// </summary>
        public void BackUp()
        {
            try
            {
                File.Copy(FilePath, FilePath.Replace("Database", "DatabaseBackUp"), true);
            }
            catch { }
        }
    }
}
