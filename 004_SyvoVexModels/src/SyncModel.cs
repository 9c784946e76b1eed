/*
 * Data for a sync prompt: a header, the last sync time, which may be null, and the sync, skip and
 * close commands. Each tooltip is enabled only when its text is non-empty, so null or empty text
 * leaves it off.
 */
using System;
using System.Windows.Input;

namespace SyvoVex.Models
{
    public class SyncModel
    {
        public SyncModel(DateTime? lastSynced, string header)
        {
            LastSynced = lastSynced;
            Header = header;
        }

        public string Header { get; set; }
        public DateTime? LastSynced { get; set; }
        public ICommand SyncCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand SkipCommand { get; set; }
        public string SkipButtonTooltipText { get; set; }
        public string SyncButtonTooltipText { get; set; }
        public bool IsSkipButtonTooltipEnabled => !string.IsNullOrEmpty(SkipButtonTooltipText);
        public bool IsSyncButtonTooltipEnabled => !string.IsNullOrEmpty(SyncButtonTooltipText);
    }
}
