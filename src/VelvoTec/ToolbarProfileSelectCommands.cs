/*
 * Provides ten toolbar entries for choosing the formatting profile: five local and five team, each
 * with an ID of base ID + index. A click maps the command ID back to a profile number from 1 to 5.
 * SwitchProfile then blocks a move into team mode when no usable team folder exists, aligns the
 * stored local/team mode, announces the choice through ToolbarState, and refreshes the check
 * marks. Captions come from ToolbarState's display names and, like the check marks, are refreshed
 * on every BeforeQueryStatus and on ToolbarState's change events.
 */
using System;
using System.ComponentModel.Design;
using System.Threading.Tasks;
using System.Windows;
using Community.VisualStudio.Toolkit;
using Microsoft.VisualStudio.Shell;
using VelvoTec.Utilities;
using Task = System.Threading.Tasks.Task;

namespace VelvoTec {
  /// <summary>
  /// Toolbar Profile Select Commands - Local (Profile 1-5) and Team (Profile 1-5)
  /// </summary>
  public static class ToolbarProfileSelectCommands {
    /// <summary>
    /// Index i holds profile i + 1. Slots stay null if InitializeAsync returns early, and the
    /// update loops check for that.
    /// </summary>
    private static OleMenuCommand[] _localCommands = new OleMenuCommand[5];
    private static OleMenuCommand[] _teamCommands = new OleMenuCommand[5];

    /// <summary>
    /// Initialize all profile select commands
    /// </summary>
    public static async Task InitializeAsync(AsyncPackage package) {
      await Microsoft.VisualStudio.Shell.ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

      OleMenuCommandService commandService =
        await package.GetServiceAsync(typeof(IMenuCommandService)) as OleMenuCommandService;

      if (commandService == null) {
        return;
      }

      // Ensure ToolbarState is initialized before creating commands
      ToolbarState.EnsureInitialized();

      Guid guid = PackageGuids.VelvoTecVSIX;

      // Register Local profile commands (Profile 1-5)
      for (int i = 0; i < 5; i++) {
        // For example, i = 2 gives 0x2002, which is local profile 3.
        int cmdId = PackageIds.ToolbarLocalProfile1 + i;
        CommandID commandID = new CommandID(guid, cmdId);

        // A lambda capturing i would see its final value, 5, because a for loop shares one
        // variable across iterations. The handler therefore derives the profile from the sender's
        // command ID instead.
        OleMenuCommand cmd = new OleMenuCommand(
            (sender, e) => OnLocalProfileClick(sender),
            commandID);

        cmd.BeforeQueryStatus += OnBeforeQueryStatus;
        _localCommands[i] = cmd;
        commandService.AddCommand(cmd);
      }

      // Register Team profile commands (Profile 1-5)
      for (int i = 0; i < 5; i++) {
        int cmdId = PackageIds.ToolbarTeamProfile1 + i;
        CommandID commandID = new CommandID(guid, cmdId);

        OleMenuCommand cmd = new OleMenuCommand(
            (sender, e) => OnTeamProfileClick(sender),
            commandID);

        cmd.BeforeQueryStatus += OnBeforeQueryStatus;
        _teamCommands[i] = cmd;
        commandService.AddCommand(cmd);
      }

      // Subscribe to changes
      ToolbarState.ProfileChanged += (num, isTeam) => UpdateCheckedStates();
      ToolbarState.ProfileNamesChanged += UpdateDisplayNames;

      // Initial update
      UpdateDisplayNames();
    }

    private static void OnLocalProfileClick(object sender) {
      if (sender is OleMenuCommand cmd) {
        // For example, ID 0x2004 − 0x2000 + 1 = 5.
        int profileNum = cmd.CommandID.ID - PackageIds.ToolbarLocalProfile1 + 1;
        SwitchProfile(profileNum, false);
      }
    }

    private static void OnTeamProfileClick(object sender) {
      if (sender is OleMenuCommand cmd) {
        // The team mapping mirrors the local one: 0x2010 maps to team profile 1.
        int profileNum = cmd.CommandID.ID - PackageIds.ToolbarTeamProfile1 + 1;
        SwitchProfile(profileNum, true);
      }
    }

    private static void SwitchProfile(int profileNum, bool useTeam) {
      try {
        // 1. Rule Check: Cannot switch to Team Profile if "Team Folder" is not set
        if (useTeam && !SharedProfileStorage.IsUseTeamProfile(SharedProfileStorage.ToolName)) {
          string teamPath = SharedProfileStorage.GetTeamProfilesPath();
          // A null, empty or non-existent path aborts the switch before any stored state or
          // notification changes.
          if (string.IsNullOrEmpty(teamPath) || !System.IO.Directory.Exists(teamPath)) {
            MessageBox.Show(
                "No Team Folder has been set or it is not accessible.\n\n" +
                "Use Team → Set Team Folder to configure one.",
                "Team Folder",
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
            return; // Abort switch
          }
        }

        // 2. Sync state if "Team" vs "Local" mode changes implicitly
        // (e.g. user is in Team mode, clicks Local #2 -> switches to Local Mode)
        bool currentMode = SharedProfileStorage.IsUseTeamProfile(SharedProfileStorage.ToolName);
        // The mode is written only when it actually differs, so a click within the same mode
        // leaves storage untouched.
        if (currentMode != useTeam) {
          SharedProfileStorage.SetUseTeamProfile(SharedProfileStorage.ToolName, useTeam);
        }

        // 3. Broadcast change! (Profile number 1-5, and mode Local/Team)
        ToolbarState.NotifyProfileChanged(profileNum, useTeam);

        // 4. Update checked UI state for menu
        UpdateCheckedStates();
      } catch (Exception ex) {
        // Failures are logged only. The profile the user clicked may then not be selected, with no
        // message shown.
        DebugLogger.LogException("ToolbarProfileSelectCommands.SwitchProfile", ex);
      }
    }

    /// <summary>
    /// Runs for each of the ten commands whenever the shell queries its status, refreshing both
    /// check marks and captions.
    /// </summary>
    private static void OnBeforeQueryStatus(object sender, EventArgs e) {
      UpdateCheckedStates();
      UpdateDisplayNames();
    }

    /// <summary>
    /// At most one of the ten entries ends up checked. For example, team mode with CurrentProfile 2
    /// checks only _teamCommands[1]. A CurrentProfile outside 1–5 leaves all ten unchecked.
    /// </summary>
    private static void UpdateCheckedStates() {
      try {
        ToolbarState.EnsureInitialized();
        bool useTeam = ToolbarState.UseTeamProfile;
        int currentProfile = ToolbarState.CurrentProfile;

        for (int i = 0; i < 5; i++) {
          if (_localCommands[i] != null) {
            _localCommands[i].Checked = !useTeam && (i + 1) == currentProfile;
          }

          if (_teamCommands[i] != null) {
            _teamCommands[i].Checked = useTeam && (i + 1) == currentProfile;
          }
        }
      } catch {
        // Silent failure during BeforeQueryStatus
      }
    }

    /// <summary>
    /// A caption changes only when its key, L1–L5 or T1–T5, is present. A missing name leaves the
    /// command's existing text in place.
    /// </summary>
    private static void UpdateDisplayNames() {
      try {
        System.Collections.Generic.Dictionary<string, string> names = ToolbarState.GetAllProfileDisplayNames();

        for (int i = 0; i < 5; i++) {
          // Local Profiles (L1..L5)
          if (_localCommands[i] != null) {
            string key = $"L{i + 1}";
            if (names.TryGetValue(key, out string name)) {
              _localCommands[i].Text = name;
            }
          }

          // Team Profiles (T1..T5)
          if (_teamCommands[i] != null) {
            string key = $"T{i + 1}";
            if (names.TryGetValue(key, out string name)) {
              _teamCommands[i].Text = name;
            }
          }
        }
      } catch {
        // Silent failure
      }
    }
  }
}
