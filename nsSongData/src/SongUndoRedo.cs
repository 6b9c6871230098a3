/*
 * Undo and redo for one song in a shared DataSet, kept as a stack of full copies of the song row
 * and its Accord and MultiSymbol rows. currentPos counts steps back from the newest copy. Undo and
 * Redo move it and write that copy back into the live tables. A new snapshot first discards the
 * steps that Redo could still reach. songID must be set before snapshots are taken; while it is
 * -1, items capture and restore nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;

namespace nsSongData
{
    public class SongUndoRedo
    {
        /// <summary>
        /// Song whose rows are captured; -1 until the caller assigns it.
        /// </summary>
        public int songID { get; set; }
        /// <summary>
        /// 0 means the newest snapshot is current; each Undo adds one.
        /// </summary>
        private int currentPos = 0;

        private DataSet dsSongDB
        {
            get;
            set;
        }
        private System.Collections.Generic.Stack<SongUndoRedoItem> undoReduItems = new Stack<SongUndoRedoItem>();

        public SongUndoRedo(DataSet dsSongDB)
        {
            songID = -1;
            this.dsSongDB = dsSongDB;
        }

        public void TakeSnap()
        {
            // Popping drops the newer snapshots that Undo left behind, so Redo can no longer reach
            // them once a new edit is recorded.
            while (currentPos > 0)
            {
                undoReduItems.Pop();
                currentPos--;
            }

            SongUndoRedoItem ur = new SongUndoRedoItem(this.songID, dsSongDB);
            undoReduItems.Push(ur);
            ur.TakeSnap();
            // Commits all pending row changes in the shared DataSet, so later GetChanges calls
            // report only edits made after this snapshot.
            dsSongDB.AcceptChanges();
        }

        public int Count
        {
            get { return undoReduItems.Count; }
        }

        public void Undo()
        {
            // At least two snapshots are needed, because the newest one stands for the current
            // state.
            if (undoReduItems.Count < 2) return;

            SongUndoRedoItem ur = null;
            if (currentPos < undoReduItems.Count - 1)
                currentPos++;

            // Stack.ToArray lists newest first. With snapshots A, B, C, ToArray gives [C, B, A],
            // so the first Undo restores B. Once the oldest is reached, further calls restore it
            // again.
            ur = undoReduItems.ToArray()[currentPos];

            ur.RollBackSnap();
        }

        public void Redo()
        {
            if (currentPos > 0)
            {
                // Steps back toward the newest copy. After two Undos from C, Redo restores B.
                SongUndoRedoItem ur = undoReduItems.ToArray()[--currentPos];
                ur.RollBackSnap();
            }
        }

        public bool CanUndo()
        {
            return undoReduItems.Count >= 2 && currentPos < undoReduItems.Count - 1;
        }

        public bool CanRedo()
        {
            return currentPos > 0;
        }

        internal void ClearStack()
        {
            undoReduItems.Clear();
            currentPos = 0;
        }
    }

    /// <summary>
    /// One saved copy of a song's row, chords and multi-symbols, and the means to write it back
    /// into the live DataSet.
    /// </summary>
    internal class SongUndoRedoItem
    {
        public SongUndoRedoItem(int songID, DataSet dsSongDB)
        {
            this.songID = songID;
            this.dsSongDB = dsSongDB;
        }

        DataSet dsSongDB;
        /// <summary>
        /// Private DataSet holding the copied rows. After TakeSnap it holds only this song's rows.
        /// </summary>
        DataSet dsChanges;

        int songID = -1;

        public void TakeSnap()
        {
            // GetChanges gives a DataSet with the live tables, or null when nothing changed. Its
            // rows are emptied by Clear below, so only its tables are reused.
            if (dsChanges == null)
                dsChanges = dsSongDB.GetChanges();

            if (songID != -1)
            {
                if (dsChanges == null)
                {
                    dsChanges = new DataSet();
                    // With no pending changes, empty copies of the three table schemas are built
                    // instead.
                    dsChanges.Tables.Add(dsSongDB.Tables["Song"].Clone());
                    dsChanges.Tables.Add(dsSongDB.Tables["Accord"].Clone());
                    dsChanges.Tables.Add(dsSongDB.Tables["MultiSymbol"].Clone());
                }

                dsChanges.Clear();
                // Select returns the song's row by ID. Indexing [0] requires that the row exists.
                dsChanges.Tables["Song"].Rows.Add(dsSongDB.Tables["Song"].Select("ID = " + songID.ToString())[0].ItemArray);

                DataRow[] rAccords = dsSongDB.Tables["Accord"].Select("SongID = " + songID.ToString());
                foreach (DataRow dr in rAccords)
                {
                    dsChanges.Tables["Accord"].Rows.Add(dr.ItemArray);
                }

                DataRow[] rMultiSymbol = dsSongDB.Tables["MultiSymbol"].Select("SongID = " + songID.ToString());
                foreach (DataRow dr in rMultiSymbol)
                {
                    dsChanges.Tables["MultiSymbol"].Rows.Add(dr.ItemArray);
                }
            }
        }

        public void RollBackSnap()
        {
            if (songID != -1)
            {
                int i = 0;
                DataRow drOrigin = dsSongDB.Tables["Song"].Select("ID = " + songID.ToString())[0];
                foreach (object o in dsChanges.Tables["Song"].Select("ID = " + songID.ToString())[0].ItemArray)
                {
                    // The saved values are written into the existing row column by column, so the
                    // same DataRow object stays in place and anything holding it sees the restored
                    // values.
                    drOrigin[i++] = o;
                }

                foreach (DataRow dr in dsSongDB.Tables["Accord"].Select(String.Format("SongID = {0}", songID)))
                {
                    // The song's current chord and symbol rows are deleted before the saved rows
                    // are re-added, so the restored set replaces rather than merges.
                    dr.Delete();
                }

                foreach (DataRow dr in dsSongDB.Tables["MultiSymbol"].Select(String.Format("SongID = {0}", songID)))
                {
                    dr.Delete();
                }

                DataRow[] rAccords = dsChanges.Tables["Accord"].Select("SongID = " + songID.ToString());
                foreach (DataRow dr in rAccords)
                {
                    dsSongDB.Tables["Accord"].Rows.Add(dr.ItemArray);
                }

                DataRow[] rMultiSymbol = dsChanges.Tables["MultiSymbol"].Select("SongID = " + songID.ToString());
                foreach (DataRow dr in rMultiSymbol)
                {
                    dsSongDB.Tables["MultiSymbol"].Rows.Add(dr.ItemArray);
                }
                // Committing removes the deleted rows for good and leaves the restore with no
                // pending changes.
                dsSongDB.AcceptChanges();
            }
        }

    }
}
