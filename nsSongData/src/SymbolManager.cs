using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using SecureLib;

namespace nsSongData
{
    /// <summary>
    /// Manager shared symbols and corresponding suffixes
    /// </summary>
    public class SymbolManager
    {
        #region members

        /// <summary>
        /// List of all symbols
        /// </summary>
        private List<ChordSymbol> chordSymbols = new List<ChordSymbol>();

        #endregion

        /// <summary>
        /// Load Symbols from a file
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool LoadFromFile(string filename)
        {
            DataSet dsSymbol;
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))

            // open and read source file
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] ba = new byte[fs.Length];
                // now read all encrypted bytes from the source stream
                try
                {
                    fs.Read(ba, 0, (int)fs.Length);
                    // decrypt source stream with same key into destination stream
                    byte[] decryptedbytes = DecHelper.Decrypt(ba);
                    ms.Write(decryptedbytes, 0, decryptedbytes.Length);

                    // deserialize data set
                    ms.Seek(0, SeekOrigin.Begin);
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Binder = new SongFileBinder(typeof(DataSet), typeof(Version));
                    dsSymbol = (DataSet)bf.Deserialize(ms);
                }
                catch
                {
                    // something went wrong
                    return false;
                }
                finally
                {
                    fs.Close();
                }
            }

            // fill symbol list
            InitializeListSymbols(dsSymbol);
            return true;
        }

        /// <summary>
        /// Initialize lists with symbols and suffixes
        /// </summary>
        /// <param name="dsSymbol"></param>
        private void InitializeListSymbols(DataSet dsSymbol)
        {
            // in case of invalid filename -> do nothing
            if (dsSymbol == null)
                return;

            foreach (DataRow drSymbol in dsSymbol.Tables["Symbol"].Select("", "Priority"))
            {
                ChordSymbol cs = new ChordSymbol();
                cs.ID = drSymbol["ID"].ToString();
                cs.Priority = (int)drSymbol["Priority"];
                cs.OrderForUI = (int)drSymbol["OrderForUI"];
                cs.NameForUI = drSymbol["NameForUI"].ToString();
                cs.DrawSymbol = drSymbol["DrawSymbol"].ToString();
                cs.ComplexityCategory = drSymbol["ComplexityCategory"].ToString();
                cs.HasParenthesis = (bool)drSymbol["HasParenthesis"];
                cs.DrawingPosition = (int)drSymbol["DrawingPosition"];
                cs.DrawHorizontaly = (bool)drSymbol["DrawHorizontaly"];
                // suffixes
                DataRow[] rowsSuffix = dsSymbol.Tables["Suffix"].Select("SymbolID = '" + cs.ID.Replace("'", "''") + "'");
                if (rowsSuffix.Length > 0)
                {
                    cs.Suffixes = new List<ChordSymbol>();
                    foreach (DataRow rowSuffix in rowsSuffix)
                    {
                        ChordSymbol suffix = this.chordSymbols.Find(tmpcs => tmpcs.ID == rowSuffix["refSymbolID"].ToString());
                        if (suffix == null)
                            throw new Exception("Change the ORDER");
                        cs.Suffixes.Add(suffix);
                    }
                }

                // ad it the list of shared symbols
                this.chordSymbols.Add(cs);
            }
        }

        /// <summary>
        /// Organize all symbols by category for UI
        /// </summary>
        /// <returns></returns>
        public List<List<ChordSymbol>> GetAllSymbolsForUI()
        {
            List<List<ChordSymbol>> symbolsUi = new List<List<ChordSymbol>>();

            foreach (ChordSymbol cs in this.chordSymbols)
            {
                // skip symbols which are not ment to show in UI
                if (cs.OrderForUI == 0)
                    continue;

                List<ChordSymbol> category = symbolsUi.Find(f => f.Count > 0 && f[0].ComplexityCategory == cs.ComplexityCategory);
                if (category == null)
                {
                    category = new List<ChordSymbol>();
                    symbolsUi.Add(category);
                }

                category.Add(cs);
            }

            return symbolsUi;
        }

        /// <summary>
        /// Get a specific symbol
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public ChordSymbol GetSymbol(string symbol)
        {
            return this.chordSymbols.Find(f => f.ID == symbol);
        }

    }
}
