/*
 * Reformats the whole SQL document in one pass. The options page is handed to SharedProfileStorage
 * first, so paths resolve against the right root. Then the profile of the current mode is read,
 * the text is tokenised, laid out and rendered, the buffer is replaced, and the run is recorded in
 * the feedback history.
 */
using System;
using System.IO;
using com.velvotec.api;
using Community.VisualStudio.Toolkit;
using Microsoft.VisualStudio.Text;
using Newtonsoft.Json;

namespace VelvoTec.Utilities
{
    /// <summary>
    /// Formats the whole document with a profile of the current mode, local or team.
    /// </summary>
    public static class ProcessCommand
    {
        public static void process(int profileId, DocumentView docView, General options)
        {
            try
            {
                SharedProfileStorage.SetGeneralOptions(options);
                ToolbarState.EnsureInitialized();
                var settings = SharedProfileStorage.ReadProfile(
                    SharedProfileStorage.GetProfileFilePath(profileId, ToolbarState.UseTeamProfile));

                ITextBuffer buffer = docView.TextBuffer;
                string sqlBefore = buffer.CurrentSnapshot.GetText();
                var tokens = new SQLFormatter(new OptionsApi(settings)).formatSQL(sqlBefore, false);
                string sqlAfter = new OutputSQL(tokens).getFormattedSQL();
                // The only edit to the document, so an exception thrown before this line leaves
                // the text unchanged.
                buffer.Replace(new Span(0, buffer.CurrentSnapshot.Length), sqlAfter);

                // Recorded only after a successful replace. The settings are stored as JSON so the
                // run can be matched to the exact options that produced it.
                FeedbackHistoryStore.AddEntry(new FeedbackHistoryEntry
                {
                    ProfileId = profileId,
                    FileName = Path.GetFileName(docView.FilePath ?? ""),
                    Timestamp = DateTime.Now,
                    SqlBefore = sqlBefore,
                    SqlAfter = sqlAfter,
                    ProfileJson = JsonConvert.SerializeObject(settings)
                });
            }
            catch (Exception ex)
            {
                DebugLogger.LogException("ProcessCommand.process", ex);
                // The warning is started without awaiting it, so process returns while the message
                // box may still be pending.
                _ = VS.MessageBox.ShowWarningAsync("VelvoTec", $"The SQL could not be formatted:\n{ex.Message}");
            }
        }
    }
}
