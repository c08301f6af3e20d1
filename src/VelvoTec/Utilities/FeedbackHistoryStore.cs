/*
 * Keeps the most recent formatting runs in memory and mirrors them to a JSON file. The list is
 * loaded on first use or through Initialize. Each AddEntry puts the new run in front, trims the
 * list to MaxEntries and rewrites the whole file. Readers get a copy, so the stored list changes
 * only through AddEntry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace VelvoTec.Utilities
{
    /// <summary>
    /// The most recent formatting runs, newest first, kept in feedback_history.json in the local
    /// VelvoTec folder.
    /// </summary>
    public static class FeedbackHistoryStore
    {
        private const int MaxEntries = 10;
        private static List<FeedbackHistoryEntry> _history;

        private static string HistoryPath => Path.Combine(ProfileStorage.LocalDataPath, "feedback_history.json");

        /// <summary>
        /// Reads the stored history; an unreadable file gives an empty history.
        /// </summary>
        public static void Initialize()
        {
            try
            {
                // A file that holds JSON null also yields null here. Both that case and a missing
                // file end as an empty list below, so _history is never null after this method.
                _history = File.Exists(HistoryPath)
                    ? JsonConvert.DeserializeObject<List<FeedbackHistoryEntry>>(File.ReadAllText(HistoryPath))
                    : null;
            }
            catch (Exception ex)
            {
                DebugLogger.LogException("FeedbackHistoryStore.Initialize", ex);
                _history = null;
            }
            _history = _history ?? new List<FeedbackHistoryEntry>();
        }

        public static List<FeedbackHistoryEntry> GetHistory()
        {
            if (_history == null)
            {
                Initialize();
            }
            // A shallow copy: callers can reorder or trim their list without touching the stored
            // one.
            return new List<FeedbackHistoryEntry>(_history);
        }

        public static void AddEntry(FeedbackHistoryEntry entry)
        {
            if (_history == null)
            {
                Initialize();
            }
            _history.Insert(0, entry);
            // With 10 entries stored, adding one makes 11, and RemoveRange(10, 1) drops the
            // oldest, which sits at the end.
            if (_history.Count > MaxEntries)
            {
                _history.RemoveRange(MaxEntries, _history.Count - MaxEntries);
            }
            try
            {
                Directory.CreateDirectory(ProfileStorage.LocalDataPath);
                File.WriteAllText(HistoryPath, JsonConvert.SerializeObject(_history, Formatting.Indented));
            }
            catch (Exception ex)
            {
                // A failed write keeps the new entry in memory only. It reaches the file with the
                // next successful AddEntry.
                DebugLogger.LogException("FeedbackHistoryStore.AddEntry", ex);
            }
        }
    }

    /// <summary>
    /// One formatting run: the SQL before and after, and the profile that formatted it.
    /// </summary>
    public class FeedbackHistoryEntry
    {
        public int ProfileId { get; set; }
        public string FileName { get; set; }
        public DateTime Timestamp { get; set; }
        public string SqlBefore { get; set; }
        public string SqlAfter { get; set; }
        public string ProfileJson { get; set; }

        [JsonIgnore]
        public string DisplayText => $"{Timestamp:yyyy-MM-dd HH:mm}  {FileName}  (Profile {ProfileId})";
    }
}
