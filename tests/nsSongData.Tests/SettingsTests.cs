/*
 * Checks SettingsManager and SongViewParams against real XML files in a temp folder per test. The
 * constructor creates the folder and Dispose removes it with its contents. Open follows the
 * callers' start-up order: construct on a file, Load, then set BaseXPath to "Settings" so that
 * every key resolves under one root node. Values are written, the file is reopened through a fresh
 * manager, and the values are read back, so each assertion covers both the save and the parse.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace nsSongData.Tests
{
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, and the GUID gives each instance its own
        /// folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "nsSongDataSettings_" + Guid.NewGuid().ToString("N"));

        public SettingsTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private SettingsManager Open(string name)
        {
            SettingsManager settings = new SettingsManager(Path.Combine(folder, name));
            settings.Load();
            settings.BaseXPath = "Settings";
            return settings;
        }

        [Fact]
        public void ValuesAreWrittenAndReadBackByPath()
        {
            SettingsManager settings = new SettingsManager(Path.Combine(folder, "a.xml"));
            // Load returns false when the file does not exist yet, and the manager is still usable
            // afterwards.
            Assert.False(settings.Load());
            settings.BaseXPath = "/Settings";
            // BaseXPath is normalised: the leading slash is dropped and a trailing one is added,
            // so "/Settings" reads back as "Settings/".
            Assert.Equal("Settings/", settings.BaseXPath);

            // a missing node gives the default and is written
            Assert.True(settings.GetBool("Window\\Maximized", true));
            // The Maximized default above was written through a backslash path and is read back
            // later through a slash path, so both separators reach the same node.
            Assert.Equal(7, settings.GetInt32("Window/Width", 7));
            settings.SetString("Window/Title", "Songs");
            settings.SetFloat("Window/Zoom", 1.5f);
            settings.SetInt32("Window/Width", 640);
            // Enums are stored by name. GetEnum parses that name and falls back to "Monday".
            settings.SetString("Window/Day", DayOfWeek.Friday.ToString());
            Assert.True(settings.Save());

            SettingsManager again = Open("a.xml");
            Assert.True(again.GetBool("Window/Maximized"));
            Assert.Equal(640, again.GetInt32("Window/Width"));
            Assert.Equal(1.5f, again.GetFloat("Window/Zoom"));
            Assert.Equal("Songs", again.GetString("Window/Title"));
            Assert.Equal(DayOfWeek.Friday, again.GetEnum(typeof(DayOfWeek), "Window/Day", "Monday"));
            // A missing key read without a default gives an empty string.
            Assert.Equal("", again.GetString("Window/Missing"));

            // With an empty base, each key must carry the root node itself.
            again.BaseXPath = "";
            Assert.Equal("", again.BaseXPath);
            Assert.Equal("Songs", again.GetString("Settings/Window/Title"));
        }

        [Fact]
        public void StringCollectionsReadValuesOrChildNames()
        {
            File.WriteAllText(Path.Combine(folder, "b.xml"),
                "<Settings><Recent><File>one</File><File>two</File></Recent></Settings>");
            SettingsManager settings = Open("b.xml");

            // A path to repeated elements gives their inner texts, one entry per node, in document
            // order.
            Assert.Equal(new[] { "one", "two" }, settings.GetStringCollection("Recent/File").Cast<string>());
            // When the second argument is true, the child node names are returned instead of their
            // values.
            Assert.Equal(new[] { "File", "File" }, settings.GetStringCollection("Recent", true).Cast<string>());
        }

        [Fact]
        public void MalformedFileThrows()
        {
            File.WriteAllText(Path.Combine(folder, "c.xml"), "<Settings><open></Settings>");
            // Load does not swallow malformed XML; the XmlException reaches the caller.
            Assert.Throws<XmlException>(() => new SettingsManager(Path.Combine(folder, "c.xml")).Load());
        }

        [Fact]
        public void ViewParamsKeepFiltersAndFontStyles()
        {
            SettingsManager settings = Open("d.xml");
            SongViewParams view = new SongViewParams(settings);
            // A fresh view starts with filters on, a Regular lyrics font and a chord colour of RGB
            // 25,85,128, which the HTML export writes as #195580.
            Assert.True(view.GetSongViewFilter(SongViewParams.eShowFilters.Writer));
            Assert.Equal("Regular", view.LyricsFontStyle);
            Assert.Equal(Color.FromArgb(0x19, 0x55, 0x80), view.ChordsColor);

            view.SetSongViewFilter(SongViewParams.eShowFilters.Writer, false);
            // GetFontStyle(FontStyle) turns flags into space-separated names, here "Bold Italic".
            // The string overload parses them back.
            view.TitleFontStyle = view.GetFontStyle(FontStyle.Bold | FontStyle.Italic);
            view.Save();

            SongViewParams again = new SongViewParams(Open("d.xml"));
            Assert.False(again.GetSongViewFilter(SongViewParams.eShowFilters.Writer));
            // Filters left untouched keep their default after the round trip.
            Assert.True(again.GetSongViewFilter(SongViewParams.eShowFilters.Kind));
            Assert.Equal("Bold Italic", again.TitleFontStyle);
            Assert.Equal(FontStyle.Bold | FontStyle.Italic, again.GetFontStyle(again.TitleFontStyle));
            // An unknown style name falls back to Regular, and a style outside the handled set
            // formats as "?".
            Assert.Equal(FontStyle.Regular, again.GetFontStyle("Wavy"));
            Assert.Equal("?", again.GetFontStyle(FontStyle.Underline));
        }
    }
}
