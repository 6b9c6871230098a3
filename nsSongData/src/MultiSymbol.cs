using System;
using System.Collections.Generic;
using System.Data;

namespace nsSongData
{
    public class MultiSymbol
    {
        #region internal - used by SongData

        /// <summary>
        /// Referece to the dataset
        /// </summary>
        private DataRow drMultiSymbol;

        internal DataRow DataMultiSymbol
        {
            set
            {
                // A row must belong to a table inside a DataSet; the private constructor skips
                // this check.
                if (value == null || value.Table == null || value.Table.DataSet == null)
                    throw new Exception("DataMultiSymbol must not be set to null. Use SongDatabase to crate one!");
                drMultiSymbol = value;
            }
            get { return this.drMultiSymbol; }
        }
        #endregion

        #region public - functions to use the multi symbol

        /// <summary>
        /// Line this multi symbol starts at (0 based!)
        /// </summary>
        public int StartLine
        {
            // Unboxing cast, so the column must hold an int; DBNull throws.
            get { return (int)(this.drMultiSymbol["StartLine"]); }
            set { this.drMultiSymbol["StartLine"] = value; }
        }

        /// <summary>
        /// Line this multi-symbol ends at (0 based!)
        /// </summary>
        public int EndLine
        {
            get { return (int)(this.drMultiSymbol["EndLine"]); }
            set { this.drMultiSymbol["EndLine"] = value; }
        }

        /// <summary>
        /// The Multi Symbols value
        /// </summary>
        public int Value
        {
            get { return (int)(this.drMultiSymbol["Value"]); }
            set { this.drMultiSymbol["Value"] = value; }
        }

        /// <summary>
        /// Count of lines this symbol is over
        /// </summary>
        public int LinesCount
        {
            // Both ends are inclusive: StartLine 3, EndLine 5 gives 3 lines.
            get { return (this.EndLine - this.StartLine + 1); }
            // Keeps StartLine and moves EndLine; a count of 0 puts EndLine one line before
            // StartLine.
            set { this.EndLine = this.StartLine + value - 1; }
        }

        private MultiSymbol(DataRow dr)
        {
            drMultiSymbol = dr;
        }

        /// <summary>
        /// Return all multi symbols in the song;
        /// </summary>
        /// <param name="sd"></param>
        /// <returns></returns>
        internal static List<MultiSymbol> GetSongDataMultiSymbols(SongData sd)
        {
            List<MultiSymbol> listMultiSymbols = new List<MultiSymbol>();

            // Builds new wrappers on each call; they still compare equal to earlier ones because
            // they share the row.
            foreach (DataRow drMulti in ((sd.drSong.Table.DataSet.Tables["MultiSymbol"].Select(string.Format("SongID = {0}", sd.drSong["ID"])))))
            {
                listMultiSymbols.Add(new MultiSymbol(drMulti));
            }

            return listMultiSymbols;
        }

        /// <summary>
        /// Remove the multi symbol from the song
        /// </summary>
        internal void RemoveFromDatabase()
        {
            this.drMultiSymbol.Table.Rows.Remove(this.drMultiSymbol);
        }
        #endregion

        #region compare

        public static bool operator ==(MultiSymbol a, MultiSymbol b)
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

            // Equality is by row reference, so two wrappers over the same row compare equal.
            return (a.drMultiSymbol == b.drMultiSymbol);
        }

        public static bool operator !=(MultiSymbol a, MultiSymbol b)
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

            // If parameter cannot be cast to MultiSymbol return false.
            MultiSymbol p = obj as MultiSymbol;
            // The cast to object avoids calling the overloaded == here.
            if ((object)p == null)
            {
                return false;
            }

            // Return true if the infos to that the references match:
            return (this.drMultiSymbol == p.drMultiSymbol);
        }

        public bool Equals(MultiSymbol b)
        {
            // If parameter is null return false:
            if ((object)b == null)
            {
                return false;
            }

            // Return true if the infos to that the references match:
            return (this.drMultiSymbol == b.drMultiSymbol);
        }

        /// <summary>
        /// Reads the row's current values, so changing StartLine, EndLine or Value changes the
        /// hash; don't change them while the symbol is a key in a hash set or dictionary.
        /// </summary>
        public override int GetHashCode()
        {
            return StartLine ^ EndLine ^ Value;
        }
        #endregion
    }
}
