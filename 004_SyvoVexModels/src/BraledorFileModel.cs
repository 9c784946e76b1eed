/*
 * A file that the web service holds for a project (a public file or a retrieval workbook): its id,
 * name and the time it was uploaded.
 */
using System;

namespace SyvoVex.Models
{
    public class BraledorFileModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public DateTime? CreatedOn { get; set; }
    }
}
