/*
 * Renders a SongData as plain text or as HTML, each through an extension method that returns one
 * string. Both honour the show-filters in SongViewParams for the title and for the artist,
 * composer, writer and kind lines. They then walk the lyrics line by line, keeping a running
 * character offset into Lyrics so they can ask SongData.GetChordsByPosition for the chords of each
 * line, and write those chords on a line of their own above the lyric, padded with spaces to their
 * columns. The HTML form also builds a style block from the colours and sizes in SongViewParams,
 * escapes text with WebUtility.HtmlEncode and wraps everything in a pre element.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace nsSongData
{
    public static class SongDataExporterEx
    {
        /// <summary>
        /// PLAIN TEXT
        /// </summary>
        public static string ExportAsText(this SongData songData, SongViewParams songParams, string footerText)
        {

            string retData = "";

            // Offset in Lyrics of the current line's first character; each line moves it on by its
            // length plus one for the '\n' that Split removed.
            int strPosition = 0;

            retData += Environment.NewLine;

            if (songParams.GetSongViewFilter(SongViewParams.eShowFilters.Title))
            {
                retData += songData.Title + Environment.NewLine;
                
            }

            // Title also opens this block, so with only Title on, the block writes just its blank
            // lines and no info lines.
            if (songParams.GetSongViewFilter(SongViewParams.eShowFilters.Composer) || songParams.GetSongViewFilter(SongViewParams.eShowFilters.Kind) || songParams.GetSongViewFilter(SongViewParams.eShowFilters.Title)
                || songParams.GetSongViewFilter(SongViewParams.eShowFilters.Writer) || songParams.GetSongViewFilter(SongViewParams.eShowFilters.Artist))
            {
                                
                retData += Environment.NewLine;
                              
                if (songParams.GetSongViewFilter(SongViewParams.eShowFilters.Artist))
                {
                    retData += songParams.ArtistLang + " : " + songData.Artist + Environment.NewLine;
                   
                }
                if (songParams.GetSongViewFilter(SongViewParams.eShowFilters.Composer))
                {
                    retData += songParams.ComposerLang+ " : " + songData.Composer + Environment.NewLine;
                    
                }
                if (songParams.GetSongViewFilter(SongViewParams.eShowFilters.Writer))
                {
                    retData += songParams.WriterLang + " : " + songData.Writer + Environment.NewLine;
                    
                }
                if (songParams.GetSongViewFilter(SongViewParams.eShowFilters.Kind))
                {
                    retData += songParams.KindLang + " : " + songData.Kind + Environment.NewLine;
                   
                }                

                retData += Environment.NewLine;
                retData += Environment.NewLine;

            }         

            // Lines are split on '\n' alone. With "\r\n" text, each line keeps its trailing '\r',
            // and that '\r' counts in its length but is not written out.
            string[] lyricsLines = songData.Lyrics.Split('\n');

            for (int j = 0; j < lyricsLines.Length; j++)
            {
                int chordPosStart = strPosition;
                int chordPosEnd = strPosition + lyricsLines[j].Length;

                strPosition = strPosition + lyricsLines[j].Length + 1;

                // Get chords on this line
                List<Chord> chords = SongData.GetChordsByPosition(songData, chordPosStart, chordPosEnd);
                
                foreach (Chord c in chords)
                {
                    int pos = c.Position;

                    // chordPosStart moves past each printed chord, so posDiff counts the spaces
                    // after the previous chord. With a line starting at offset 10 and chords C at
                    // 10 and G7 at 14: posDiff is 0, chordPosStart becomes 11, then posDiff is 3,
                    // giving "C   G7" with G7 at column 4.
                    int posDiff = pos - chordPosStart;

                    // Chord text is Note, then Symbol with every "maj" removed, then "/Bass" when
                    // Bass differs from Note; Note "C", Symbol "maj7", Bass "E" gives "C7/E".
                    string note = c.Note + c.Symbol.Replace("maj", "") + (c.Note == c.Bass ? "" : "/" + c.Bass);

                    // When the previous chord's text runs past this chord's offset, posDiff is
                    // negative and is clamped to 0, so this chord follows straight on and later
                    // chords shift right.
                    retData += string.Empty.PadLeft(posDiff < 0 ? 0 : posDiff, ' ') + note;

                    chordPosStart = pos + note.Length;

                }


                // The chord line is ended even when it is empty, so every lyric line has a chord
                // line above it.
                retData += Environment.NewLine;
                retData += lyricsLines[j].TrimEnd('\r');
                retData += Environment.NewLine;

            }

            retData += Environment.NewLine;
            // The footer follows the lyrics after one blank line.
            retData += footerText;
            retData += Environment.NewLine;

            retData += Environment.NewLine;

            return retData;

        }

        /// <summary>
        /// HTML
        /// </summary>
        public static string ExportAsHTML(this SongData songData, SongViewParams songParams, string footerText)
        {

            string sCss = "";

            if (songParams.GetSongViewFilter(SongViewParams.eShowFilters.Title))
            {
                // Doubled braces are literal braces for string.Format; {0} takes the hex colour
                // and {1} the size.
                sCss += ".title_Solberio{{\r\n    " +
               "width:98%;\r\n    " +
               "text-align:center;\r\n    " +
               "color: #{0};\r\n    " +
               "font-size:{1};\r\n" +
               "}}\r\n";

                // BitConverter.ToString gives bytes as "FF-80-00"; removing the dashes leaves the
                // six hex digits CSS expects after '#'.
                sCss = string.Format(sCss, BitConverter.ToString(new byte[]
                   { songParams.TitleColor.R,
                     songParams.TitleColor.G,
                     songParams.TitleColor.B }).Replace("-", ""),songParams.TitleSize.ToString());

            }
            if (songParams.GetSongViewFilter(SongViewParams.eShowFilters.Composer) || songParams.GetSongViewFilter(SongViewParams.eShowFilters.Kind) || songParams.GetSongViewFilter(SongViewParams.eShowFilters.Title)
                || songParams.GetSongViewFilter(SongViewParams.eShowFilters.Writer) || songParams.GetSongViewFilter(SongViewParams.eShowFilters.Artist))
            {
                // Every info line shares this class, styled from KindColor and KindSize.
                sCss += string.Format(".info_Solberio{{\r\n    " +
              "color: #{0};\r\n    " +
              "font-size:{1};\r\n" +
              "}}\r\n", BitConverter.ToString(new byte[]
                   { songParams.KindColor.R,
                     songParams.KindColor.G,                     
                     songParams.KindColor.B }).Replace("-", ""), songParams.KindSize);

            }

            // The chord style is added whatever the filters are, since chord spans are written for
            // every line.
            sCss += string.Format(".note_solberio{{\r\n    " +
                  "color: #{0};\r\n    " +                  
                  "font-weight:bold;" +
                  "\r\n}}\r\n", BitConverter.ToString(new byte[]
                   { songParams.ChordsColor.R,
                     songParams.ChordsColor.G,
                     songParams.ChordsColor.B }).Replace("-", ""));

            if (sCss != "")
            {
                sCss = @"<style type='text/css'>" + sCss + "</style>";

            }

            string retData = sCss;

            int strPosition = 0;

            // The pre element keeps the padding spaces and line breaks, so chords stay above their
            // columns.
            retData += @"<pre> " + Environment.NewLine;

            if (songParams.GetSongViewFilter(SongViewParams.eShowFilters.Title))
            {
                retData += @"<span class='title_Solberio'>" + WebUtility.HtmlEncode(songData.Title) + @"</span> " + Environment.NewLine;

            }

            if (songParams.GetSongViewFilter(SongViewParams.eShowFilters.Composer) || songParams.GetSongViewFilter(SongViewParams.eShowFilters.Kind) || songParams.GetSongViewFilter(SongViewParams.eShowFilters.Title)
                || songParams.GetSongViewFilter(SongViewParams.eShowFilters.Writer) || songParams.GetSongViewFilter(SongViewParams.eShowFilters.Artist))
            {

                retData += Environment.NewLine;

                retData += "<span class='info_Solberio'>";
                if (songParams.GetSongViewFilter(SongViewParams.eShowFilters.Artist))
                {
                    retData += WebUtility.HtmlEncode(songParams.ArtistLang) + @" : " + WebUtility.HtmlEncode(songData.Artist) + Environment.NewLine;

                }
                if (songParams.GetSongViewFilter(SongViewParams.eShowFilters.Composer))
                {
                    retData += WebUtility.HtmlEncode(songParams.ComposerLang) + @" : " + WebUtility.HtmlEncode(songData.Composer) + Environment.NewLine;

                }
                if (songParams.GetSongViewFilter(SongViewParams.eShowFilters.Writer))
                {
                    retData += WebUtility.HtmlEncode(songParams.WriterLang) + @" : " + WebUtility.HtmlEncode(songData.Writer) + Environment.NewLine;

                }
                if (songParams.GetSongViewFilter(SongViewParams.eShowFilters.Kind))
                {
                    retData += WebUtility.HtmlEncode(songParams.KindLang) + @" : " + WebUtility.HtmlEncode(songData.Kind) + Environment.NewLine;

                }

                retData += "</span>";
                retData += Environment.NewLine;
                retData += Environment.NewLine;

            }  

            string[] lyricsLines = songData.Lyrics.Split('\n');

            for (int j = 0; j < lyricsLines.Length; j++)
            {
                int chordPosStart = strPosition;
                int chordPosEnd = strPosition + lyricsLines[j].Length;

                strPosition = strPosition + lyricsLines[j].Length + 1;

                // Get chords on this line
                List<Chord> chords = SongData.GetChordsByPosition(songData, chordPosStart, chordPosEnd);

                foreach (Chord c in chords)
            {
                int pos = c.Position;

                int posDiff = pos - chordPosStart;

                string note = c.Note + c.Symbol.Replace("maj", "") + (c.Note == c.Bass ? "" : "/" + c.Bass);

                // Padding is counted on the unescaped chord text and the span tags take no width,
                // so escaping does not move the columns in the rendered page.
                retData += string.Empty.PadLeft(posDiff < 0 ? 0 : posDiff, ' ') +
                    @"<span class='note_solberio'>"
                    + WebUtility.HtmlEncode(note) + @"</span>";

                // Uses the unescaped length, matching the visible width of the chord.
                chordPosStart = pos + note.Length;

            }

                retData += Environment.NewLine;
                // The '\r' left by Split is not written out.
                retData += WebUtility.HtmlEncode(lyricsLines[j].TrimEnd('\r'));
                retData += Environment.NewLine;

            }

            retData += Environment.NewLine;
            // The footer is appended as given, without HtmlEncode.
            retData += footerText;
            retData += Environment.NewLine;
            // Closes the pre element opened before the title.
            retData += @"</pre> " + Environment.NewLine;
            return retData;

        }

    }
}
