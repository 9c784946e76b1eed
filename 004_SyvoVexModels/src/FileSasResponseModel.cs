/*
 * Pairs a file name with the SasUrl string returned for it.
 */
using Newtonsoft.Json;

namespace SyvoVex.Models
{
    public class FileSasResponseModel
    {
        
        public string FileName { get; set; }
        public string SasUrl { get; set; }
    }
}
