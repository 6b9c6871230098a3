/*
 * Tests that SymbolManager loads the Symbols.dat file beside its assembly into symbols grouped by
 * category and linked by suffix, and that LoadFromFile returns false for a plain-text file.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace nsSongData.Tests
{
    public class SymbolManagerTests
    {
        [Fact]
        public void ShippedSymbolsLoadGroupedByCategory()
        {
            SymbolManager symbols = new SymbolManager();
            // CodeBase is a URI, so its local path is taken before getting the directory where
            // Symbols.dat should sit.
            string file = Path.Combine(Path.GetDirectoryName(new Uri(typeof(SymbolManager).Assembly.CodeBase).LocalPath), "Symbols.dat");
            Assert.True(symbols.LoadFromFile(file));

            Assert.Equal(new[] { "maj,m", "maj7" },
                symbols.GetAllSymbolsForUI().Select(c => string.Join(",", c.Select(s => s.ID))));
            Assert.Equal(new[] { "Basic", "Seventh" },
                symbols.GetAllSymbolsForUI().Select(c => c.Select(s => s.ComplexityCategory).Distinct().Single()));

            ChordSymbol minor = symbols.GetSymbol("m");
            Assert.Equal("m", minor.DrawSymbol);
            // Assert.Same requires the suffix to be the same object that lookup returns, not an
            // equal copy.
            Assert.Same(symbols.GetSymbol("maj7"), minor.Suffixes.Single());
            Assert.Null(symbols.GetSymbol("maj").Suffixes);
            Assert.Null(symbols.GetSymbol("sus9"));
        }

        [Fact]
        public void AFileThatDoesNotDecryptIsRefused()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "no symbols here");
            try
            {
                Assert.False(new SymbolManager().LoadFromFile(file));
            }
            finally
            {
                // Runs even when the assertion fails, so the temp file is always removed.
                File.Delete(file);
            }
        }
    }
}
