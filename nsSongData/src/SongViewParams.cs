/*
 * Holds the display settings for a song view: fonts, styles, sizes and colors for lyrics, chords,
 * title and kind, plus spacing values, labels for the info fields, multi-symbol and footer
 * options, and a show/hide flag per info field. Values start from the field initializers. The
 * constructor taking a SettingsManager calls Load at once, which replaces them with stored values
 * or with Load's own defaults. Save writes them back under keys of the form
 * SongViewParams\Group\Item and then calls settings.Save(). Font styles are kept as strings, and
 * the two GetFontStyle overloads convert between those strings and FontStyle.
 */
using System;
using System.Text;
using System.Drawing;

namespace nsSongData
{
    /// <summary>
    /// Consolidated song view parameters
    /// </summary>
    public class SongViewParams
    {
        #region private members

        /// <summary>
        /// Settings to pull default values at initialization of this class.
        /// </summary>
        private SettingsManager settings = null;

        /// <summary>
        /// Filter on what should be shown when printing/viewing
        /// </summary>
        bool[] bShowInfo = new bool[(int)eShowFilters.Last];

        /// <summary>
        /// (lyrics) Space between strophes
        /// </summary>
        int infoSpacing = 10;

        /// <summary>
        /// (lyrics) Fontfamily for lyrics
        /// </summary>
        string lyricsFontFamily = "Courier New";

        /// <summary>
        /// (lyrics) Font style for lyrics
        /// </summary>
        string lyricsFontStyle = "Regular";

        /// <summary>
        /// (lyrics) Font size of lyrics
        /// </summary>
        float lyricsSize = 16f;

        /// <summary>
        /// (lyrics) Font color of lyrics
        /// </summary>
        Color lyricsColor = Color.Black;

        /// <summary>
        /// (chord) Spacing between lines
        /// </summary>
        int lineSpacing = -10;

        /// <summary>
        /// (chords) font for chord
        /// </summary>
        string chordsFontFamily = "Courier New";

        /// <summary>
        /// (chords) font style for chord
        /// </summary>
        string chordsFontStyle = "Regular";

        /// <summary>
        /// (chords) font size of chord
        /// </summary>
        float chordsSize = 12f;

        /// <summary>
        /// (chords) font color of chord
        /// </summary>
        Color chordsColor = Color.Purple;

        /// <summary>
        /// (chords) the space a line (lyrics) should be moved if it contains a chord symbol
        /// </summary>
        int chordSpacing = -16;

        /// <summary>
        /// (header) Fontfamily for title
        /// </summary>
        string titleFontFamily = "Courier New";

        /// <summary>
        /// (header) Font style for title
        /// </summary>
        string titleFontStyle = "Regular";

        /// <summary>
        /// (header) Font size of title
        /// </summary>
        float titleSize = 20f;

        /// <summary>
        /// (header) Font color of title 
        /// </summary>
        Color titleColor = Color.Black;

        /// <summary>
        /// (header) Space between Title and other info fields
        /// </summary>
        int titleSpacing = 10;

        
        /// <summary>
        /// (Kind) Fontfamily for kind
        /// </summary>
        string kindFontFamily = "Courier New";
        
        /// <summary>
        /// (Kind) Font style for kind
        /// </summary>
        string kindFontStyle = "Regular";

        /// <summary>
        /// (Kind) Font size of Kind
        /// </summary>
        float kindSize = 10f;

        /// <summary>
        /// (Kind) Font color of kind
        /// </summary>
        Color kindColor = Color.Black;

        /// <summary>
        /// Language for Artist
        /// </summary>
        string artistLang;

        /// <summary>
        /// Language for Writer
        /// </summary>
        string writerLang;

        /// <summary>
        /// Language for Composer
        /// </summary>
        string composerLang;

        /// <summary>
        /// Language for Kind
        /// </summary>
        string kindLang;

        /// <summary>
        /// Position of the multi symbol
        /// </summary>
        int multiPosition = 0;

        /// <summary>
        /// Swtich multi symbol off
        /// </summary>
        bool multiDisable = false;

        /// <summary>
        /// multi symbol offset
        /// </summary>
        int multiOffset = 10;

        /// <summary>
        /// multi symbol hat
        /// </summary>
        bool multiHat = true;

        /// <summary>
        /// Wether or not to show the footer.
        /// </summary>
        bool footerVisible = false;

        /// <summary>
        /// The text that will appear in the footer
        /// </summary>
        string footerText;

        /// <summary>
        /// Background Color
        /// </summary>
        Color backColor = Color.White;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance with no settings source, so settings stays null and Save or Load
        /// would throw NullReferenceException. Only the field initializers apply, and the label
        /// strings (artistLang, writerLang, composerLang, kindLang) and footerText stay null.
        /// </summary>
        public SongViewParams()
        {
            // Last equals the number of real filters (5), so this turns on indexes 0 to 4, which
            // is every filter.
            for (int i = 0; i < (int)SongViewParams.eShowFilters.Last; i++)
            {
                bShowInfo[i] = true;
            }
        }

        /// <summary>
        /// Keeps the reference for later Save and Load calls. Load then overwrites each persisted
        /// field, so stored values (or Load's defaults) win over the field initializers.
        /// </summary>
        public SongViewParams(SettingsManager settings)
        {
            this.settings = settings;
            // No all-true loop is needed on this path because Load assigns every one of the five
            // filter entries itself.
            this.Load();
        }
        #endregion

        /// <summary>
        /// Save the last settings
        /// </summary>
        public void Save()
        {
            // Every key written here must match, character for character, the key read by the same
            // field in Load, or that value comes back as Load's default.
            settings.SetString("SongViewParams\\Lyrics\\Font", lyricsFontFamily);
            settings.SetString("SongViewParams\\Lyrics\\Style", lyricsFontStyle);
            settings.SetFloat("SongViewParams\\Lyrics\\Size", lyricsSize);
            // Only R, G and B are stored. Alpha is never written, and Load rebuilds each color
            // with Color.FromArgb(r, g, b), which gives full alpha.
            settings.SetInt32("SongViewParams\\Lyrics\\Color\\R", lyricsColor.R);
            settings.SetInt32("SongViewParams\\Lyrics\\Color\\G", lyricsColor.G);
            settings.SetInt32("SongViewParams\\Lyrics\\Color\\B", lyricsColor.B);

            settings.SetString("SongViewParams\\Chords\\Font", chordsFontFamily);
            settings.SetString("SongViewParams\\Chords\\Style", chordsFontStyle);
            settings.SetFloat("SongViewParams\\Chords\\Size", chordsSize);
            settings.SetInt32("SongViewParams\\Chords\\Color\\R", chordsColor.R);
            settings.SetInt32("SongViewParams\\Chords\\Color\\G", chordsColor.G);
            settings.SetInt32("SongViewParams\\Chords\\Color\\B", chordsColor.B);

            settings.SetString("SongViewParams\\Title\\Font", titleFontFamily);
            settings.SetString("SongViewParams\\Title\\Style", titleFontStyle);
            settings.SetFloat("SongViewParams\\Title\\Size", titleSize);
            settings.SetInt32("SongViewParams\\Title\\Color\\R", titleColor.R);
            settings.SetInt32("SongViewParams\\Title\\Color\\G", titleColor.G);
            settings.SetInt32("SongViewParams\\Title\\Color\\B", titleColor.B);

            settings.SetString("SongViewParams\\Kind\\Font", kindFontFamily);
            settings.SetString("SongViewParams\\Kind\\Style", kindFontStyle);
            settings.SetFloat("SongViewParams\\Kind\\Size", kindSize);
            settings.SetInt32("SongViewParams\\Kind\\Color\\R", kindColor.R);
            settings.SetInt32("SongViewParams\\Kind\\Color\\G", kindColor.G);
            settings.SetInt32("SongViewParams\\Kind\\Color\\B", kindColor.B);

            // Spacing values are written as plain integers, and negative ones such as the default
            // -10 and -16 are kept as they are.
            settings.SetInt32("SongViewParams\\LineSpacing", lineSpacing);
            settings.SetInt32("SongViewParams\\ChordSpacing", chordSpacing);
            settings.SetInt32("SongViewParams\\TitleSpacing", titleSpacing);
            settings.SetInt32("SongViewParams\\InfoSpacing", infoSpacing);

            // Only these five flags are written, one per eShowFilters member before Last. A new
            // filter needs its own line here and in Load.
            settings.SetBool("SongViewParams\\Filter\\Title", bShowInfo[(int)SongViewParams.eShowFilters.Title]);
            settings.SetBool("SongViewParams\\Filter\\Artist", bShowInfo[(int)SongViewParams.eShowFilters.Artist]);
            // The Writer flag uses the key Filter\Author. Load reads that same key, so renaming it
            // on only one side would reset the flag to true.
            settings.SetBool("SongViewParams\\Filter\\Author", bShowInfo[(int)SongViewParams.eShowFilters.Writer]);
            settings.SetBool("SongViewParams\\Filter\\Composer", bShowInfo[(int)SongViewParams.eShowFilters.Composer]);
            settings.SetBool("SongViewParams\\Filter\\Kind", bShowInfo[(int)SongViewParams.eShowFilters.Kind]);

            settings.SetString("SongViewParams\\SongInfo\\Artist", artistLang);
            settings.SetString("SongViewParams\\SongInfo\\Writer", writerLang);
            settings.SetString("SongViewParams\\SongInfo\\Composer", composerLang);
            settings.SetString("SongViewParams\\SongInfo\\Kind", kindLang);

            // Load reads these four back with the same keys and the defaults false, 0, 10 and
            // true.
            settings.SetBool("SongViewParams\\MultiSymbol\\Disable", multiDisable);
            settings.SetInt32("SongViewParams\\MultiSymbol\\Position", multiPosition);
            settings.SetInt32("SongViewParams\\MultiSymbol\\Offset", multiOffset);
            settings.SetBool("SongViewParams\\MultiSymbol\\Hat", multiHat);

            settings.SetBool("SongViewParams\\Footer\\Visible", footerVisible);
            settings.SetString("SongViewParams\\Footer\\Text", footerText);

            // Called once, after every value above has been handed to the settings object.
            settings.Save();
        }

        /// <summary>
        /// Retrieve the saved settings
        /// </summary>
        public void Load()
        {
            // The second argument of each Get call is the value used when the key is absent. These
            // defaults are not always equal to the field initializers.
            lyricsFontFamily = settings.GetString("SongViewParams\\Lyrics\\Font", "Courier New");
            // The default goes through GetFontStyle(FontStyle.Regular), which yields "Regular",
            // the same string the field initializers use.
            lyricsFontStyle = settings.GetString("SongViewParams\\Lyrics\\Style", GetFontStyle(FontStyle.Regular));
            lyricsSize = settings.GetFloat("SongViewParams\\Lyrics\\Size", 16f);
            int lyrR = settings.GetInt32("SongViewParams\\Lyrics\\Color\\R", 0);
            int lyrG = settings.GetInt32("SongViewParams\\Lyrics\\Color\\G", 0);
            int lyrB = settings.GetInt32("SongViewParams\\Lyrics\\Color\\B", 0);
            // Color.FromArgb throws ArgumentException if any stored component lies outside 0 to
            // 255.
            lyricsColor = Color.FromArgb(lyrR, lyrG, lyrB);

            chordsFontFamily = settings.GetString("SongViewParams\\Chords\\Font", "Courier New");
            chordsFontStyle = settings.GetString("SongViewParams\\Chords\\Style", GetFontStyle(FontStyle.Regular));
            chordsSize = settings.GetFloat("SongViewParams\\Chords\\Size", 12f);
            // The chord, title and kind colors share the same three default components.
            int chrR = settings.GetInt32("SongViewParams\\Chords\\Color\\R", 0x19);
            int chrG = settings.GetInt32("SongViewParams\\Chords\\Color\\G", 0x55);
            int chrB = settings.GetInt32("SongViewParams\\Chords\\Color\\B", 0x80);
            chordsColor = Color.FromArgb(chrR, chrG, chrB);

            titleFontFamily = settings.GetString("SongViewParams\\Title\\Font", "Courier New");
            titleFontStyle = settings.GetString("SongViewParams\\Title\\Style", GetFontStyle(FontStyle.Regular));
            // The fallback size here is 12, while the titleSize field starts at 20. Likewise
            // kindSize falls back to 12 while its field starts at 10.
            titleSize = settings.GetFloat("SongViewParams\\Title\\Size", 12f);
            int iTitleR = settings.GetInt32("SongViewParams\\Title\\Color\\R", 0x19);
            int iTitleG = settings.GetInt32("SongViewParams\\Title\\Color\\G", 0x55);
            int iTitleB = settings.GetInt32("SongViewParams\\Title\\Color\\B", 0x80);
            titleColor = Color.FromArgb(iTitleR, iTitleG, iTitleB);

            kindFontFamily = settings.GetString("SongViewParams\\Kind\\Font", "Courier New");
            kindFontStyle = settings.GetString("SongViewParams\\Kind\\Style", GetFontStyle(FontStyle.Regular));
            kindSize = settings.GetFloat("SongViewParams\\Kind\\Size", 12f);
            int kindColorR = settings.GetInt32("SongViewParams\\Kind\\Color\\R", 0x19);
            int kindColorG = settings.GetInt32("SongViewParams\\Kind\\Color\\G", 0x55);
            int kindColorB = settings.GetInt32("SongViewParams\\Kind\\Color\\B", 0x80);
            kindColor = Color.FromArgb(kindColorR, kindColorG, kindColorB);

            lineSpacing = settings.GetInt32("SongViewParams\\LineSpacing", -10);
            chordSpacing = settings.GetInt32("SongViewParams\\ChordSpacing", -16);
            titleSpacing = settings.GetInt32("SongViewParams\\TitleSpacing", 10);
            infoSpacing = settings.GetInt32("SongViewParams\\InfoSpacing", 10);

            // Every index below Last is assigned here, which is what lets the settings constructor
            // skip the all-true loop.
            bShowInfo[(int)eShowFilters.Title] = settings.GetBool("SongViewParams\\Filter\\Title", true);
            bShowInfo[(int)eShowFilters.Artist] = settings.GetBool("SongViewParams\\Filter\\Artist", true);
            bShowInfo[(int)eShowFilters.Writer] = settings.GetBool("SongViewParams\\Filter\\Author", true);
            bShowInfo[(int)eShowFilters.Composer] = settings.GetBool("SongViewParams\\Filter\\Composer", true);
            bShowInfo[(int)eShowFilters.Kind] = settings.GetBool("SongViewParams\\Filter\\Kind", true);


            // These are the label texts shown for the info fields, and the defaults are the plain
            // English field names.
            artistLang = settings.GetString("SongViewParams\\SongInfo\\Artist", "Artist");
            writerLang = settings.GetString("SongViewParams\\SongInfo\\Writer", "Writer");
            composerLang = settings.GetString("SongViewParams\\SongInfo\\Composer", "Composer");
            kindLang = settings.GetString("SongViewParams\\SongInfo\\Kind", "Kind");

            multiDisable = settings.GetBool("SongViewParams\\MultiSymbol\\Disable", false);
            multiPosition = settings.GetInt32("SongViewParams\\MultiSymbol\\Position", 0);
            multiOffset = settings.GetInt32("SongViewParams\\MultiSymbol\\Offset", 10);
            multiHat = settings.GetBool("SongViewParams\\MultiSymbol\\Hat", true);

            // Defaults to visible when no value is stored, although the footerVisible field starts
            // as false.
            footerVisible = settings.GetBool("SongViewParams\\Footer\\Visible", true);
            footerText = settings.GetString("SongViewParams\\Footer\\Text", "Created by Solberio Software");
        }

        #region Properties

        /// <summary>
        /// Plain pass-through property with no validation. As with the others in this region, a
        /// change lives only in memory until Save is called.
        /// </summary>
        public int InfoSpacing
        {
            set { infoSpacing = value; }
            get { return infoSpacing; }
        }

        public string LyricsFontFamily
        {
            set { lyricsFontFamily = value; }
            get { return lyricsFontFamily; }
        }

        public string LyricsFontStyle
        {
            set { lyricsFontStyle = value; }
            get { return lyricsFontStyle; }
        }

        public float LyricsSize
        {
            set { lyricsSize = value; }
            get { return lyricsSize; }
        }

        public Color LyricsColor
        {
            set { lyricsColor = value; }
            get { return lyricsColor; }
        }

        public int LineSpacing
        {
            set { lineSpacing = value; }
            get { return lineSpacing; }
        }

        public string ChordsFontFamily
        {
            set { chordsFontFamily = value; }
            get { return chordsFontFamily; }
        }

        public string ChordsFontStyle
        {
            set { chordsFontStyle = value; }
            get { return chordsFontStyle; }
        }

        public float ChordsSize
        {
            set { chordsSize = value; }
            get { return chordsSize; }
        }

        public Color ChordsColor
        {
            set { chordsColor = value; }
            get { return chordsColor; }
        }

        /// <summary>
        /// The property is named ChordsSpacing but backs the field chordSpacing, which is persisted
        /// under the key ChordSpacing.
        /// </summary>
        public int ChordsSpacing
        {
            set { chordSpacing = value; }
            get { return chordSpacing; }
        }

        public string TitleFontFamily
        {
            set { titleFontFamily = value; }
            get { return titleFontFamily; }
        }

        public string TitleFontStyle
        {
            set { titleFontStyle = value; }
            get { return titleFontStyle; }
        }

        public float TitleSize
        {
            set { titleSize = value; }
            get { return titleSize; }
        }

        public Color TitleColor
        {
            set { titleColor = value; }
            get { return titleColor; }
        }

        public int TitleSpacing
        {
            set { titleSpacing = value; }
            get { return titleSpacing; }
        }

        public string KindFontFamily
        {
            set { kindFontFamily = value; }
            get { return kindFontFamily; }
        }

        public string KindFontStyle
        {
            set { kindFontStyle = value; }
            get { return kindFontStyle; }
        }

        public float KindSize
        {
            set { kindSize = value; }
            get { return kindSize; }
        }

        public Color KindColor
        {
            set { kindColor = value; }
            get { return kindColor; }
        }

        public string ArtistLang
        {
            set { artistLang = value; }
            get { return artistLang; }
        }

        public string WriterLang
        {
            set { writerLang = value; }
            get { return writerLang; }
        }

        public string ComposerLang
        {
            set { composerLang = value; }
            get { return composerLang; }
        }

        public string KindLang
        {
            set { kindLang = value; }
            get { return kindLang; }
        }

        public int MultiPosition
        {
            set { multiPosition = value; }
            get { return multiPosition; }
        }

        public bool MultiDisable
        {
            set { multiDisable = value; }
            get { return multiDisable; }
        }

        public int MultiOffset
        {
            set { multiOffset = value; }
            get { return multiOffset; }
        }

        public bool MultiHat
        {
            set { multiHat = value; }
            get { return multiHat; }
        }

        public bool FooterVisible
        {
            set { footerVisible = value; }
            get { return footerVisible; }
        }

        public string FooterText
        {
            get { return footerText; }
            set { footerText = value; }
        }

        public Color BackColor
        {
            set { backColor = value; }
            get { return backColor; }
        }
        #endregion

        /// <summary>
        /// Toggle Filter
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="bShow"></param>
        public void SetSongViewFilter(eShowFilters filter, bool bShow)
        {
            // The enum value is used directly as an array index, so passing eShowFilters.Last (5),
            // or any value outside 0 to 4, throws IndexOutOfRangeException.
            this.bShowInfo[(int)filter] = bShow;
        }

        /// <summary>
        /// Return wether a filter is active ot not
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public bool GetSongViewFilter(eShowFilters filter)
        {
            // True means the field is shown. Both the parameterless constructor and Load's
            // defaults start every flag as true.
            return this.bShowInfo[(int)filter];
        }

        /// <summary>
        /// Convert from FontStyle into string
        /// </summary>
        /// <param name="fontStyle"></param>
        /// <returns></returns>
        public string GetFontStyle(FontStyle fontStyle)
        {
            // Only four exact values are recognized. Any other combination, such as Bold |
            // Underline, returns "?". Example: Bold | Italic has the value 3, matches the combined
            // case, and gives "Bold Italic".
            switch (fontStyle)
            {
                case FontStyle.Regular:
                    return "Regular";
                case FontStyle.Italic:
                    return "Italic";
                case FontStyle.Bold:
                    return "Bold";
                // The combination needs its own case label because switch compares the whole
                // value, not single bits.
                case (FontStyle.Bold | FontStyle.Italic):
                    return "Bold Italic";
                default:
                    // A "?" that gets stored reads back as Regular through the default branch of
                    // the string overload.
                    return "?";
            }
        }

        /// <summary>
        /// Convert from string into FontStyle
        /// </summary>
        /// <param name="fontStyle"></param>
        /// <returns></returns>
        public FontStyle GetFontStyle(string fontStyle)
        {
            // Matching is exact and case-sensitive, so "bold" or "Bold Italic " with a trailing
            // space fall through to the default and become Regular.
            switch (fontStyle)
            {
                case "Regular":
                    return FontStyle.Regular;
                case "Italic":
                    return FontStyle.Italic;
                case "Bold":
                    return FontStyle.Bold;
                case "Bold Italic":
                    // Built from both flags so that it round-trips with the "Bold Italic" string
                    // produced by the other overload.
                    return FontStyle.Bold | FontStyle.Italic;
                default:
                    return FontStyle.Regular;
            }
        }



        /// <summary>
        /// Which data should be filtered when printing/viewing
        /// </summary>
        public enum eShowFilters
        {
            /// <summary>
            /// Member values double as indexes into bShowInfo, so they must stay consecutive from
            /// 0.
            /// </summary>
            Title = 0,
            Artist,
            Writer,
            Composer,
            Kind,

            /// <summary>
            /// Must stay last: its value (5) sizes the flag array and bounds the constructor loop.
            /// A new filter goes before it.
            /// </summary>
            Last
        }
    }
}
