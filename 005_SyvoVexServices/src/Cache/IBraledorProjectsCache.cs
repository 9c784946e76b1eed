using System.Collections.Generic;
using SyvoVex.Models;

namespace SyvoVex.Services.Cache
{
    public interface IBraledorProjectsCache
    {
        void Clean();

        /// <summary>
        /// Is current cache entry still valid or not
        /// </summary>
        /// <param name="userId">id of current user. If it's not exist yet - null</param>
        /// <returns> True - if current represent id of current login user, False - in other case</returns>
        bool IsValid(long? userId);

        void UpdateProjects(List<ProjectModel> projects, long? userId);

        List<ProjectModel> GetProjects(long? userId);
    }
}
