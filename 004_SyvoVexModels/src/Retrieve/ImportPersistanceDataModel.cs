/*
 * Remembered import choices: the last used parameter id, starting at -1, and the selected field
 * ids, starting empty.
 */
using System.Collections.Generic;

namespace SyvoVex.Models.Retrieve
{
    public class ImportPersistanceDataModel
    {
        public int LastUsedParameterId { get; set; } = -1;

        public List<int> SelectedFieldIds { get; set; } = new List<int>();
    }
}
