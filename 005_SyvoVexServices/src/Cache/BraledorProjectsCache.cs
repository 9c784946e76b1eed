/*
 * Holds one user's project list in memory, keyed by a nullable user id; lookups with any other id
 * get an empty list.
 */
using SyvoVex.Models;
using System.Collections.Generic;
using System.Linq;

namespace SyvoVex.Services.Cache
{
    public class BraledorProjectsCache : IBraledorProjectsCache
    {
        private List<ProjectModel> _projects;

        private long? _userId;

        public BraledorProjectsCache()
        {
            _projects = new List<ProjectModel>();
        }

        public void Clean()
        {
            _projects.Clear();
            // Resets the owner to 0 rather than null, so a later IsValid(0) matches the id but
            // still returns false on the emptied list.
            this._userId = 0;
        }

        public List<ProjectModel> GetProjects(long? userId)
        {
            // Returns the stored list itself, so callers' edits change the cache.
            if (this._userId.HasValue && this._userId == userId)
                return _projects;
            return new List<ProjectModel>();
        }

        public bool IsValid(long? userId)
        {
            if (this._userId.HasValue && this._userId == userId && _projects != null)
                return _projects.Any();
            return false;
        }

        public void UpdateProjects(List<ProjectModel> projects, long? userId)
        {
            this._userId = userId;
            _projects = projects;
        }
    }
}
