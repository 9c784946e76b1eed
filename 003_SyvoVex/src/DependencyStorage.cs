/*
 * Holds one lazily created, process-wide instance that carries the service provider the
 * availability checks read.
 */
using System;

namespace SyvoVex
{
    class DependencyStorage
    {
        /// <summary>
        /// Must be assigned before any check calls GetService on it.
        /// </summary>
        public IServiceProvider ZenvatroPluginServiceProvider { get; set; }

        private static DependencyStorage instance;

        private DependencyStorage() { }

        public static DependencyStorage Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DependencyStorage();
                }
                return instance;
            }
        }
    }
}
