/*
 * Runs the profile, history, licence and settings code against throwaway folders. The constructor
 * points the application data locations at a fresh temp root, creates the shared Profiles folder
 * and a separate team folder, and resets the static stores; Dispose deletes the root. Formatting
 * goes through a mocked buffer backed by a StringBuilder, so a test can check the text written
 * back as well as the files and history left behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Community.VisualStudio.Toolkit;
using Microsoft.VisualStudio.Text;
using Moq;
using VelvoTec.Utilities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelvoTec.Tests
{
    /// <summary>
    /// Each test gets its own application data folders (Mono reads them from XDG_CONFIG_HOME and
    /// XDG_DATA_HOME).
    /// </summary>
    public class ProfileTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "velvotec-" + Guid.NewGuid().ToString("N"));
        private readonly string shared;
        private readonly string profiles;
        private readonly string team;

        public ProfileTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
            // This is the folder the tested code uses for shared settings, profiles and the
            // licence, as the tests below show.
            shared = Path.Combine(root, "config", "VelvoTec");
            profiles = Path.Combine(shared, "Profiles");
            team = Path.Combine(root, "team");
            Directory.CreateDirectory(profiles);
            Directory.CreateDirectory(team);
            // Resets the static state only after the folders are switched: no general options,
            // local profile 1 active with team mode off, and a freshly initialized history.
            SharedProfileStorage.SetGeneralOptions(null);
            ToolbarState.EnsureInitialized();
            ToolbarState.NotifyProfileChanged(1, false);
            FeedbackHistoryStore.Initialize();
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// The editor's text buffer of the host, over a StringBuilder.
        /// </summary>
        private static DocumentView OpenDocument(string filePath, StringBuilder text)
        {
            // Both setups return lambdas, so every read sees the StringBuilder as it is now.
            var snapshot = new Mock<ITextSnapshot>();
            snapshot.Setup(s => s.GetText()).Returns(() => text.ToString());
            snapshot.Setup(s => s.Length).Returns(() => text.Length);
            var buffer = new Mock<ITextBuffer>();
            buffer.Setup(b => b.CurrentSnapshot).Returns(snapshot.Object);
            // Replace edits the StringBuilder in place. For example, a span from 0 of length 15
            // over "Select a From t" removes the whole text and inserts the new text at 0.
            buffer.Setup(b => b.Replace(It.IsAny<Span>(), It.IsAny<string>()))
                .Callback<Span, string>((span, newText) => text.Remove(span.Start, span.Length).Insert(span.Start, newText))
                .Returns(snapshot.Object);
            return new DocumentView(buffer.Object, filePath);
        }

        [Fact]
        public void Process_FormatsWithTheLocalOrTeamProfile_AndAddsAHistoryEntry()
        {
            File.WriteAllText(Path.Combine(profiles, "profile2.json"), "{\"startList\": \"true\", \"keywordCase\": \"lower\", \"endList\": \"true\"}");
            File.WriteAllText(Path.Combine(team, "profile2.json"), "{\"startList\": \"true\", \"indentSize\": \"2\", \"endList\": \"true\"}");
            SharedProfileStorage.SetTeamProfilesPath(team);
            var text = new StringBuilder("Select a From t");

            // Team mode is off, so the local profile 2 applies: lower-case keywords with the
            // default four-space indent.
            ProcessCommand.process(2, OpenDocument(Path.Combine(root, "query.sql"), text), new General());
            Assert.Equal("select\n    a\nfrom\n    t", text.ToString().Replace("\r\n", "\n"));

            // In team mode the team copy of profile 2 applies on its own. Keywords take the
            // default upper case and the indent is two spaces; nothing is merged from the local
            // file.
            ToolbarState.NotifyProfileChanged(2, true);
            string before = text.ToString();
            ProcessCommand.process(2, OpenDocument(Path.Combine(root, "query.sql"), text), new General());
            Assert.Equal("SELECT\n  a\nFROM\n  t", text.ToString().Replace("\r\n", "\n"));

            // Index 0 holds the second run. The file name is stored without its folder, and the
            // profile JSON keeps the settings but not the startList and endList markers.
            FeedbackHistoryEntry entry = FeedbackHistoryStore.GetHistory()[0];
            Assert.Equal(2, entry.ProfileId);
            Assert.Equal("query.sql", entry.FileName);
            Assert.Equal(before, entry.SqlBefore);
            Assert.Equal(text.ToString(), entry.SqlAfter);
            Assert.Equal("{\"indentSize\":\"2\"}", entry.ProfileJson);
        }

        [Fact]
        public void ProfileDisplayNames_ComeFromProfileNamesJson_WithDefaults()
        {
            File.WriteAllText(Path.Combine(profiles, "profileNames.json"), "{\"profile1\": \"Compact\", \"profile3\": \"Wide\"}");
            File.WriteAllText(Path.Combine(team, "profileNames.json"), "{\"profile2\": \"Team style\"}");

            // Without a team path, missing local names default to "Profile n" and team names to
            // "Team n". Once the path is set, the team file names T2 while T1 keeps its default.
            var names = ToolbarState.GetAllProfileDisplayNames();
            Assert.Equal(new[] { "Compact", "Profile 2", "Wide", "Team 1", "Team 2" },
                new[] { names["L1"], names["L2"], names["L3"], names["T1"], names["T2"] });

            SharedProfileStorage.SetTeamProfilesPath(team);
            names = ToolbarState.GetAllProfileDisplayNames();
            Assert.Equal(new[] { "Team 1", "Team style" }, new[] { names["T1"], names["T2"] });
        }

        [Fact]
        public void TeamMode_IsKeptInSettingsJson_BesideTheOtherSettings()
        {
            // The existing key must survive, so the team flag is written beside it in
            // settings.json.
            File.WriteAllText(Path.Combine(shared, "settings.json"), "{\"SSMSSharedProfilesMigrated\": \"true\"}");

            SharedProfileStorage.SetUseTeamProfile(SharedProfileStorage.ToolName, true);
            Assert.True(SharedProfileStorage.IsUseTeamProfile(SharedProfileStorage.ToolName));
            SharedProfileStorage.SetUseTeamProfile(SharedProfileStorage.ToolName, false);
            Assert.False(SharedProfileStorage.IsUseTeamProfile(SharedProfileStorage.ToolName));
            Assert.Contains("\"SSMSSharedProfilesMigrated\": \"true\"", File.ReadAllText(Path.Combine(shared, "settings.json")));
        }

        [Fact]
        public void ExternalPath_IsIgnoredWithoutAValidLicense()
        {
            string external = Path.Combine(root, "external");
            Directory.CreateDirectory(Path.Combine(external, "VelvoTec"));
            Directory.CreateDirectory(Path.Combine(shared, "License"));
            // The checker refuses this licence, as the next test shows, so the external path is
            // ignored.
            File.WriteAllText(Path.Combine(shared, "License", "license.cfg"), "Jane|Doe|Single User License|ABC-123||");

            SharedProfileStorage.SetGeneralOptions(new General { UseExternalPath = true, VelvoTecPath = external });
            Assert.Equal(profiles, SharedProfileStorage.GetSharedProfilesPath());
        }

        [Fact]
        public void LicenseChecker_RejectsAMissingOrRefusedLicense()
        {
            Assert.False(LicenseChecker.IsLicenseValid());
            Directory.CreateDirectory(Path.Combine(shared, "License"));
            File.WriteAllText(Path.Combine(shared, "License", "license.cfg"), "Jane|Doe|Single User License|ABC-123||");
            Assert.False(LicenseChecker.IsLicenseValid());
            Assert.False(LicenseChecker.IsLicenseValidCached());
        }

        [Fact]
        public void History_IsNewestFirst_AndKeepsTheLastTen()
        {
            // Of twelve entries only the last ten stay, newest first, so ids run from 12 down to
            // 3; calling Initialize again keeps them.
            for (int i = 1; i <= 12; i++)
            {
                FeedbackHistoryStore.AddEntry(new FeedbackHistoryEntry { ProfileId = i });
            }
            FeedbackHistoryStore.Initialize();

            List<FeedbackHistoryEntry> history = FeedbackHistoryStore.GetHistory();
            Assert.Equal(10, history.Count);
            Assert.Equal(12, history[0].ProfileId);
            Assert.Equal(3, history[9].ProfileId);
        }

        [Fact]
        public void OldProfile_IsReadWithTheTypesOfTheSchema()
        {
            Directory.CreateDirectory(Path.Combine(root, "data", "VelvoTec"));
            // The old profile lives under the data folder. Schema keys match regardless of case,
            // so "2" under x0002 comes back as the int 2, under the key as written.
            File.WriteAllText(Path.Combine(root, "data", "VelvoTec", "profile1.json"), "{\"x0002\": \"2\", \"X0004\": false, \"X0001\": \"lower\"}");
            var types = new Dictionary<string, string> { { "X0001", "enum" }, { "X0002", "number" }, { "X0004", "boolean" } };

            var settings = ProfileStorage.LoadProfile(1, types);
            Assert.Equal(2, settings["x0002"]);
            Assert.Equal(false, settings["X0004"]);
            Assert.Equal("lower", settings["X0001"]);
            // A profile with no file gives an empty dictionary.
            Assert.Empty(ProfileStorage.LoadProfile(2, types));
        }
    }
}
