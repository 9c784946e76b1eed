/*
 * Holds two public lists of file view models, Passed and Failed, both created empty so callers can
 * add at once.
 */
using SyvoVex.Models;
using System.Collections.Generic;

namespace SyvoVex.Views.Models.Export
{
    internal class FileFilteredCollection
    {
        public List<FileViewModel> Passed;
        public List<FileViewModel> Failed;

        public FileFilteredCollection()
        {
            Passed = new();
            Failed = new();
        }
    }
}
