using System;
using System.Collections.Generic;
using System.Data;

namespace nsSongData
{
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("note:{Note}, symbol:{Symbol}, pos:{Position}")]
    public class Chord : ICloneable
    {
        #region internal - used by SongData

        /// <summary>
        /// Referece to the dataset
        /// </summary>
        private DataRow drChord;

        internal DataRow DataChord
        {
            set
            {
                if (value == null || value.Table == null || value.Table.DataSet == null)
                    throw new Exception("DataAccord must not be set to null. Use SongDatabase to crate one!");
                drChord = value;
            }
            get { return this.drChord; }
        }
        #endregion

        #region compare

        public static bool operator ==(Chord a, Chord b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return (a.drChord == b.drChord);
        }

        public static bool operator !=(Chord a, Chord b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            // If parameter cannot be cast to Chord return false.
            Chord p = obj as Chord;
            if ((object)p == null)
            {
                return false;
            }

            // Return true if the infos to that the references match:
            return (this.drChord == p.drChord);
        }

        public bool Equals(Chord b)
        {
            // If parameter is null return false:
            if ((object)b == null)
            {
                return false;
            }

            // Return true if the infos to that the references match:
            return (this.drChord == b.drChord);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (int)Note ^ (int)Bass ^ Position;
            }
        }
        #endregion

        #region public - functions to use the accord

        /// <summary>
        /// The note of the chord
        /// </summary>
        public eNote Note
        {
            get { return (eNote)Enum.Parse(typeof(eNote), this.drChord["Note"].ToString()); }
            set { this.drChord["Note"] = value.ToString(); }
        }

        /// <summary>
        /// The bass of the chord
        /// </summary>
        public eNote Bass
        {
            get { return (eNote)Enum.Parse(typeof(eNote), this.drChord["Bass"].ToString()); }
            set { this.drChord["Bass"] = value.ToString(); }
        }

        /// <summary>
        /// The symbol of the chord
        /// </summary>
        public string Symbol
        {
            get { return this.drChord["Symbol"].ToString(); }
            set { this.drChord["Symbol"] = value; }
        }

        /// <summary>
        /// The position of the chord (index into the verse string)
        /// </summary>
        public int Position
        {
            get { return (int)(this.drChord["Position"]); }
            set
            {
                if (value < 0)
                    throw new Exception("Cannot be negative");

                this.drChord["Position"] = value;
            }
        }

        /// <summary>
        /// Determines wether a chord is temporary OR part of the song.
        /// </summary>
        internal bool IsTemporary
        {
            get { return (bool)(this.drChord["IsTemporary"]); }
            set { this.drChord["IsTemporary"] = value; }
        }

        /// <summary>
        /// Saves the current state of this chord so that it can later be restored via LoadChordState
        /// </summary>
        public void SaveChordState()
        {
            if (IsTemporary)
            {
                tempNote = Note;
                tempBass = Bass;
                tempSymbol = Symbol;
            }
        }

        /// <summary>
        /// Loads the last chord state preserved via SaveChordState (if available) and overwrites
        /// the current chord state
        /// </summary>
        public void LoadChordState()
        {
            if (IsTemporary && tempNote != null && tempBass != null && tempSymbol != null)
            {
                this.Note = tempNote.Value;
                this.Bass = tempBass.Value;
                this.Symbol = tempSymbol;

                tempNote = null;
                tempBass = null;
                tempSymbol = null;
            }
        }


        private eNote? tempNote = null;
        private eNote? tempBass = null;
        private string tempSymbol = null;

        public bool Hide
        {
            set
            {
                if (!value)
                    throw new Exception("Cannot Show Accord, use Position instead");
                this.drChord["Position"] = -1;
            }
            get { return ((int)(this.drChord["Position"]) == -1); }
        }

        private Chord(DataRow dr)
        {
            drChord = dr;
        }

        /// <summary>
        /// used by SongData
        /// </summary>
        internal Chord(Chord from)
        {
            drChord = from.drChord.Table.DataSet.Tables["Accord"].Rows.Add(new object[] { from.drChord["SongID"] });
            this.Note = from.Note;
            this.Bass = from.Bass;
            this.Symbol = from.Symbol;
            this.Position = from.Position;
            this.IsTemporary = false;
        }

        /// <summary>
        /// Returns the Note name as string;
        /// </summary>
        /// <returns></returns>
        public string NoteName()
        {
            string sNote = Note.ToString();
            sNote = sNote.Replace("d", "#");
            return sNote;
        }

        /// <summary>
        /// returns the Bass name
        /// </summary>
        /// <returns></returns>
        public string BassName()
        {
            string sBass = Bass.ToString();
            sBass = sBass.Replace("d", "#");
            return sBass;
        }

        /// <summary>
        /// Tranpose a chord by a specific step
        /// </summary>
        /// <param name="step"></param>
        public void Transport(int step)
        {
            for (int i = 0; i < 2; ++i)
            {
                eNote note = (i == 0 ? this.Note : this.Bass);
                // Einfache aber ineffiziente Lösung.
                int iNote = (int)note + step;
                iNote %= Enum.GetValues(typeof(eNote)).Length;
                if (iNote < 0)
                {
                    iNote = Enum.GetValues(typeof(eNote)).Length + iNote;
                }
                note = (eNote)iNote;
                if (i == 0)
                    this.Note = note;
                else
                    this.Bass = note;
            }
        }

        /// <summary>
        /// Copy this chord into given chord (the given chord must be temporary)
        /// This is called when saving a song.
        /// </summary>
        /// <param name="accord"></param>
        public void CopyTo(ref Chord accord)
        {
            if (!accord.IsTemporary)
                throw new Exception("Only temporary chords may be changed with CopyTo");
            accord.Note = this.Note;
            accord.Bass = this.Bass;
            accord.Symbol = this.Symbol;
            accord.Position = this.Position;
        }

        /// <summary>
        /// returns the chord as fully named string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string sName = this.NoteName() + Symbol;
            sName = sName.Replace("maj", "");
            sName = sName.Replace("sl", "");
            return sName;
        }

        /// <summary>
        /// clone a chord
        /// </summary>
        public object Clone()
        {
            return new Chord(this);
        }

        /// <summary>
        /// Return all non temporary chords by song
        /// </summary>
        /// <param name="sd"></param>
        /// <returns></returns>
        internal static List<Chord> GetSongDataChords(SongData sd)
        {
            List<Chord> listAccords = new List<Chord>();

            foreach (DataRow drChord in ((sd.drSong.Table.DataSet.Tables["Accord"].Select(string.Format("SongID = {0} and IsTemporary=0", sd.drSong["ID"])))))
            {
                listAccords.Add(new Chord(drChord));
            }

            return listAccords;
        }

        /// <summary>
        /// Remove the chord from the song
        /// </summary>
        internal void RemoveFromDatabase()
        {
            this.drChord.Table.Rows.Remove(this.drChord);
        }

        /// <summary>
        /// Create a temporary chord
        /// </summary>
        /// <param name="sd"></param>
        /// <returns></returns>
        internal static Chord CreateTempChord(SongData sd)
        {
            Chord c = new Chord(sd.drSong.Table.DataSet.Tables["tmpAccord"].Rows.Add(new object[] { sd.drSong["ID"] }));
            c.Note = eNote.C;
            c.Bass = eNote.C;
            c.Symbol = "maj";
            c.Hide = true;
            c.IsTemporary = true;
            return c;

        }
        #endregion
    }
}
