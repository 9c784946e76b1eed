/*
 * Works on a single Revit document: it synchronizes it and its links with central, reloads links,
 * lists string parameter names of a category and matches the document to a Braledor model. The
 * constructor builds the set of string-typed built-in parameters once.
 * GetStringParametersForCategory then marks entries in a search list as found so they are not
 * probed again. InitBuildInParametersSearchIndex clears those marks. GetModelIdFromBraledor chains
 * private steps: collect family instance UniqueIds, filter the Braledor openings, count the
 * matches per ExchangeTypeId and pick the best one. Link reload failures are gathered into a
 * LoadResultInvalidException whose InvalidResult items turn each LinkLoadResultType into text.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Classes.Extensions;

namespace SyvoVex.Services
{

    public class RevitDocService
    {
        /// <summary>
        /// ExchangeTypeId value that marks an opening as belonging to the main model;
        /// GetNotEmptyOpenings drops such openings, so this id never takes part in model matching.
        /// </summary>
        public const string ObsoleteMainModelString = "MAIN MODEL";

        public Document Doc { get; }

        /// <summary>
        /// Contains a list of build in parameters in Revit document and their flags that indicates
        /// whether they have value or not
        /// </summary>
        private Dictionary<BuiltInParameter, bool> buildInParameters;

        /// <summary>
        /// Contains a list of build in parameters in Revit document and their flags that indicates
        /// whether they have value or not is a list
        /// </summary>
        private List<KeyValuePair<BuiltInParameter, bool>> buildInParametersList;

        /// <summary>
        /// Probes every BuiltInParameter against the document and keeps only those stored as
        /// strings. Each starts in both collections with a false "already found" flag.
        /// </summary>
        public RevitDocService(Document doc)
        {
            Doc = doc;
            buildInParameters = new Dictionary<BuiltInParameter, bool>();
            buildInParametersList = new List<KeyValuePair<BuiltInParameter, bool>>();

            // get build in parameters of the model and filter out inappropriate
            foreach (var name in Enum.GetNames(typeof(BuiltInParameter)))
            {
                // Enum.GetNames also returns alias names that share a value, and Enum.Parse maps
                // them to the same member; the ContainsKey check below keeps each value only once.
                BuiltInParameter param = (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), name);
                // A lookup that throws falls back to ElementId, so such parameters fail the String
                // test and are left out.
                StorageType storageType = GetBuiltInParameterStorageType(param);
                if (!buildInParameters.ContainsKey(param) && storageType == StorageType.String)
                {
                    buildInParameters.Add(param, false);
                    buildInParametersList.Add(new KeyValuePair<BuiltInParameter, bool>(param, false));
                }
            }
        }

        /// <summary>
        /// Synchronizes Doc with central, keeps borrowed elements and worksets because
        /// RelinquishOptions is created with false, and saves the local copy afterwards. The lock
        /// callback makes the sync not wait for elements locked by others.
        /// </summary>
        public void SyncWithoutRelinquishing()
        {
            TransactWithCentralOptions twco = new TransactWithCentralOptions();
            SynchLockCallback slc = new SynchLockCallback();
            twco.SetLockCallback(slc);
            SynchronizeWithCentralOptions swco = new SynchronizeWithCentralOptions();
            RelinquishOptions ro = new RelinquishOptions(false);
            swco.SetRelinquishOptions(ro);
            swco.SaveLocalAfter = true;
            Doc.SynchronizeWithCentral(twco, swco);
        }

        /// <summary>
        /// Same synchronization as the public overload, but for any given document.
        /// SyncLinkedDocumentsWithoutRelinquishing uses it on linked files opened on their own.
        /// </summary>
        private void SyncWithoutRelinquishing(Document doc)
        {
            TransactWithCentralOptions twco = new TransactWithCentralOptions();
            SynchLockCallback slc = new SynchLockCallback();
            twco.SetLockCallback(slc);
            SynchronizeWithCentralOptions swco = new SynchronizeWithCentralOptions();
            RelinquishOptions ro = new RelinquishOptions(false);
            swco.SetRelinquishOptions(ro);
            swco.SaveLocalAfter = true;
            doc.SynchronizeWithCentral(twco, swco);
        }

        /// <summary>
        /// Finds the local path of every loaded link and unloads the non-nested links. It then
        /// opens each path, syncs the file and closes it, and always reloads the links in the
        /// finally block. A link whose title matches no open document gets an empty path, so it is
        /// unloaded and reloaded but not synced.
        /// </summary>
        public void SyncLinkedDocumentsWithoutRelinquishing()
        {
            // Keyed by link type, so several instances of one link yield a single entry and a
            // single sync.
            var linkedDocumentWithPathDictionay = new Dictionary<RevitLinkType, string>();
            // use instance to find all linked documents
            var linkedDocuments = Doc
                .GetElementsFromDocument<RevitLinkInstance>()
                .Where(sm => sm.GetLinkDocument() != null)
                .ToList();

            // find associated path for each link type
            foreach (var instance in linkedDocuments)
            {
                // Instances only lead to their type; the type's Name, minus extension, is what
                // gets matched to an open document title.
                ElementId typeId = instance.GetTypeId();
                var linkType = Doc.GetElement(typeId) as RevitLinkType;
                if (linkedDocumentWithPathDictionay.ContainsKey(linkType))
                    continue;
                // For example, a type named "Site.rvt" becomes "Site" and matches the open
                // document whose Title is "Site".
                string linkCoreName = Path.GetFileNameWithoutExtension(linkType.Name);
                string path = string.Empty;
                // search app document
                foreach (Document doc in Doc.Application.Documents)
                {
                    if (doc.Title != linkCoreName)
                        continue;
                    path = doc.GetLocalPath();
                    break;
                }
                // The empty string is stored when no title matched; the sync loop skips that
                // entry.
                linkedDocumentWithPathDictionay.Add(linkType, path);
            }

            // unload all links
            foreach (var kvp in linkedDocumentWithPathDictionay)
            {
                var linkType = kvp.Key;
                // Nested links are left alone here and in the reload loop, so only top-level links
                // are unloaded and reloaded.
                if (!linkType.IsNestedLink)
                {
                    linkType.Unload(null);
                }
            }

            // The reload sits in finally so the host gets its links back even if opening or
            // syncing a file throws.
            try
            {
                // sync links
                foreach (var kvp in linkedDocumentWithPathDictionay)
                {
                    if (string.IsNullOrEmpty(kvp.Value))
                        continue;
                    // Each linked file is opened as its own document so it can be synchronized
                    // with its central model.
                    var document = Doc.Application.OpenDocumentFile(kvp.Value);
                    try
                    {
                        SyncWithoutRelinquishing(document);
                    }
                    finally
                    {
                        // Closed in finally, so a failed sync still releases the opened file
                        // before the next link is handled.
                        document.Close();
                    }
                }
            }
            finally
            {
                // reload links
                foreach (var kvp in linkedDocumentWithPathDictionay)
                {
                    var linkType = kvp.Key;
                    if (!linkType.IsNestedLink)
                    {
                        linkType.Load();
                    }
                }
            }
        }

        /// <summary>
        /// Reloads every non-nested link type and logs each result. Every link is tried first; then
        /// one LoadResultInvalidException is thrown that lists all links whose result was not
        /// LinkLoaded.
        /// </summary>
        public void ReloadLinks()
        {
            var links = new FilteredElementCollector(Doc)
                .OfClass(typeof(RevitLinkType))
                .Cast<RevitLinkType>();
            var invalidResults = new List<InvalidResult>();

            foreach (var link in links)
            {
                if (!link.IsNestedLink)
                {
                    var result = link.Reload();
                    LoggerService.LogInfo($"Result of {ModelPathUtils.ConvertModelPathToUserVisiblePath(result.GetModelName())} reloading: {result?.LoadResult}");
                    // Any result other than LinkLoaded is collected, including outcomes whose
                    // message text describes a reuse or upgrade.
                    if (result.LoadResult != LinkLoadResultType.LinkLoaded)
                        invalidResults.Add(new InvalidResult(link.Name, ModelPathUtils.ConvertModelPathToUserVisiblePath(result.GetModelName()), result.LoadResult));
                }
            }

            // Thrown only after the loop, so one failed link does not stop the others from being
            // reloaded.
            if (invalidResults.Any())
                throw new LoadResultInvalidException()
                {
                    InvalidResults = invalidResults
                };
        }

        public bool IsWorkshared()
        {
            return Doc.IsWorkshared;
        }

        /// <summary>
        /// Gathers the distinct names of string parameters seen on elements of the category: user
        /// and element parameters, family parameters of family instances, and built-in ones. A
        /// built-in parameter, once found on any element, is flagged and not probed again, and the
        /// flags persist across calls until InitBuildInParametersSearchIndex resets them.
        /// </summary>
        public List<string> GetStringParametersForCategory(Category category)
        {
            var parameterKeysSet = new HashSet<string>();

            //All elements of the category doesn't mean instances. Also cases like the item is grouped are included.
            //All of these elements have the same type
            var categoryElements = new FilteredElementCollector(Doc)
                .OfCategoryId(category.Id);

            // Parameters of every element are merged into the HashSet, so names shared by many
            // elements appear once in the result.
            foreach (Element element in categoryElements)
            {
                //User parameters
                var user = element.Parameters
                    .Cast<Parameter>()
                    .Where(p => p.StorageType == StorageType.String)
                    .Select(p => p.Definition.Name);
                parameterKeysSet.UnionWith(user);

                // Family instances also contribute the parameters returned by
                // ParameterService.GetFamilyInstanceParameters, filtered to string storage.
                if (element is FamilyInstance)
                {
                    //Family parameters
                    var family = ParameterService.GetFamilyInstanceParameters(element as FamilyInstance).Cast<Parameter>()
                    .Where(p => p.StorageType == StorageType.String)
                    .Select(p => p.Definition.Name);
                    parameterKeysSet.UnionWith(family);
                }

                //Build-in parameters of the item
                // Stape 1 we look up all build in parameters that have value and are a string type
                // Stape 2 we remove the parameter so we don't look it up again, this will save us from
                // iterating too deep into the build-in parameters list
                for (int i = 0; i < buildInParametersList.Count; i++)
                {
                    // Only unflagged entries are probed. With 300 string built-ins and 50 found on
                    // the first element, later elements probe only the remaining 250.
                    if (buildInParametersList[i].Value == false)
                    {
                        Parameter parameter = element.get_Parameter(buildInParametersList[i].Key);
                        if (parameter != null)
                        {
                            parameterKeysSet.Add(parameter.Definition.Name);
                            // KeyValuePair is immutable, so the entry is replaced with a copy
                            // whose flag is true.
                            buildInParametersList[i] = new KeyValuePair<BuiltInParameter, bool>(buildInParametersList[i].Key, true);
                        }
                    }
                }
            }

            // The order of the result follows the HashSet and is not sorted.
            return parameterKeysSet.ToList();
        }

        /// <summary>
        /// Rebuilds the search list from the dictionary with every flag false, so the next
        /// GetStringParametersForCategory call probes all string built-ins again.
        /// </summary>
        public void InitBuildInParametersSearchIndex()
        {
            buildInParametersList = new List<KeyValuePair<BuiltInParameter, bool>>();
            foreach (var param in buildInParameters)
            {
                buildInParametersList.Add(new KeyValuePair<BuiltInParameter, bool>(param.Key, false));
            }
        }

        /// <summary>
        /// Return build in parameters of the document
        /// </summary>
        /// <returns></returns>
        public List<BuiltInParameter> GetBuiltInParametersOfStringType()
        {
            // Resets the search flags as a side effect of listing the parameters.
            InitBuildInParametersSearchIndex();
            return buildInParameters.Select(p => p.Key).ToList();
        }

        /// <summary>
        /// Return a store type of a build-in parameter. <br/>
        /// We assume there is no different store type of a build in parameter per instance
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private StorageType GetBuiltInParameterStorageType(BuiltInParameter parameter)
        {
            // ElementId is the fallback when the document cannot report a storage type, which
            // keeps the parameter out of the string set.
            StorageType storageType = StorageType.ElementId;
            try
            {
                storageType = Doc.get_TypeOfStorage(parameter);
            }
            catch
            {

            }
            return storageType;
        }

        /// <summary>
        /// Returns the ExchangeTypeId whose Braledor openings match the most family instance
        /// UniqueIds in this document. It returns an empty string when there are no openings or the
        /// best count is zero. On a tie, ids in idsToExclude are passed over where possible.
        /// </summary>
        internal string GetModelIdFromBraledor(ProjectModel project, IBraledorService braledorService, IEnumerable<string> idsToExclude = null)
        {
            var revitElementIdsSet = BuildRevitElementIdsSet();
            var notEmptyOpenings = GetNotEmptyOpenings(project, braledorService);
            LogModelOpeningsInfo(project, notEmptyOpenings);
            var braledorModelOpeningsCounts = CountMatchingOpenings(notEmptyOpenings, revitElementIdsSet);
            return FindMostSuitableModelId(braledorModelOpeningsCounts, idsToExclude);
        }

        /// <summary>
        /// Collects UniqueIds of family instances that pass ParameterService.CategoryFilter, each
        /// wrapped in StringWithIgnoreCaseComparer so lookups use that type's equality.
        /// </summary>
        private HashSet<StringWithIgnoreCaseComparer> BuildRevitElementIdsSet()
        {
            var allRevitElements = new FilteredElementCollector(Doc)
                .OfClass(typeof(FamilyInstance))
                .WherePasses(ParameterService.CategoryFilter);

            // retrieve all UniqueIds of revit family instance in the doc
            var revitElementIds = allRevitElements
                .Cast<FamilyInstance>()
                .Select(door => door.UniqueId);

            var revitElementIdsSet = new HashSet<StringWithIgnoreCaseComparer>();

            foreach (var id in revitElementIds)
            {
                var value = new StringWithIgnoreCaseComparer(id);
                if (!revitElementIdsSet.Contains(value))
                {
                    revitElementIdsSet.Add(value);
                }
            }

            return revitElementIdsSet;
        }

        /// <summary>
        /// Keeps openings that have both ExchangeElementId and ExchangeTypeId set and whose type id
        /// is not the main model marker.
        /// </summary>
        private IEnumerable<OpeningViewModel> GetNotEmptyOpenings(ProjectModel project, IBraledorService braledorService)
        {
            var openings = braledorService.GetExistingOpenings(project);

            var notEmptyOpenings = openings.Where(braledorElement =>
            {
                return
                    // braledor element has an 'ExchangeElementId' set up
                    !string.IsNullOrEmpty(braledorElement.ExchangeElementId)
                    && !string.IsNullOrEmpty(braledorElement.ExchangeTypeId)
                    // and it is not the identity of main model
                    && braledorElement.ExchangeTypeId != ObsoleteMainModelString; // identity of main model
            });
            // The filter is lazy: it runs once for the count in the log and again while the
            // matches are counted.
            return notEmptyOpenings;
        }

        private void LogModelOpeningsInfo(ProjectModel project, IEnumerable<OpeningViewModel> notEmptyOpenings)
        {
            LoggerService.LogInfo(project != null ? $"GetModelIdFromBraledor: Number of not empty openings received for Project Id='{project.Id}' LastSpecId='{project.LastSpecId}': {notEmptyOpenings.Count()}" : "GetModelIdFromBraledor: Project is null");
        }

        /// <summary>
        /// Counts matches per ExchangeTypeId, adding every type id at zero even without matches.
        /// For example, openings (M1, id in doc), (M1, id not in doc), (M2, id in doc) give {M1: 1,
        /// M2: 1}.
        /// </summary>
        private Dictionary<string, int> CountMatchingOpenings(IEnumerable<OpeningViewModel> notEmptyOpenings, HashSet<StringWithIgnoreCaseComparer> revitElementIdsSet)
        {
            var braledorModelOpeningsCounts = new Dictionary<string, int>();

            foreach (var braledorElement in notEmptyOpenings)
            {
                if (!braledorModelOpeningsCounts.ContainsKey(braledorElement.ExchangeTypeId))
                {
                    braledorModelOpeningsCounts.Add(braledorElement.ExchangeTypeId, 0);
                }

                if (revitElementIdsSet.Contains(new StringWithIgnoreCaseComparer(braledorElement.ExchangeElementId)))
                {
                    braledorModelOpeningsCounts[braledorElement.ExchangeTypeId]++;
                }
            }

            return braledorModelOpeningsCounts;
        }

        /// <summary>
        /// Reduces the counts pairwise in the dictionary's enumeration order with
        /// SelectBetterMatch. No entries, or a winner with zero matches, gives an empty string.
        /// </summary>
        private string FindMostSuitableModelId(Dictionary<string, int> braledorModelOpeningsCounts, IEnumerable<string> idsToExclude)
        {
            if (braledorModelOpeningsCounts.Count == 0)
            {
                return string.Empty;
            }

            var maxElement = braledorModelOpeningsCounts.Aggregate((left, right) => SelectBetterMatch(left, right, idsToExclude));
            var modelId = maxElement.Key;

            // A zero winner means no opening id was found among the document's instances, so no
            // model is reported.
            if (braledorModelOpeningsCounts[modelId] == 0)
            {
                return string.Empty;
            }

            return modelId;
        }

        /// <summary>
        /// A higher count always wins, so an excluded id can still be chosen when it leads
        /// outright. On a tie with an exclusion list, right wins unless it is excluded: {M1: 2, M2:
        /// 2} with M2 excluded keeps M1. A tie without a list, or a larger right, returns right.
        /// </summary>
        private KeyValuePair<string, int> SelectBetterMatch(KeyValuePair<string, int> left, KeyValuePair<string, int> right, IEnumerable<string> idsToExclude)
        {
            if (left.Value > right.Value)
            {
                return left;
            }

            if (left.Value == right.Value && idsToExclude != null)
            {
                if (!idsToExclude.Any(id => id == right.Key))
                {
                    return right;
                }
                return left;
            }

            return right;
        }

        /// <summary>
        /// Lock callback for synchronization; returning false means the operation does not wait for
        /// elements that are locked.
        /// </summary>
        private class SynchLockCallback : ICentralLockedCallback
        {
            // return a value of true to allow operation waiting for non-available elements
            public bool ShouldWaitForLockAvailability() => false;
        }
    }

    /// <summary>
    /// Raised by ReloadLinks after all links were tried, carrying one InvalidResult per link that
    /// did not load.
    /// </summary>
    [Serializable]
    public class LoadResultInvalidException : Exception
    {
        public IList<InvalidResult> InvalidResults { get; set; }
        public LoadResultInvalidException() { }
        public LoadResultInvalidException(string message) : base(message) { }
        public LoadResultInvalidException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Describes one failed link reload: the link type name, its user-visible path and the load
    /// result.
    /// </summary>
    public class InvalidResult
    {
        public string ModelName { get; }
        public string FullPath { get; }
        public LinkLoadResultType ResultType { get; }
        public InvalidResult(string modelName, string fullPath, LinkLoadResultType resultType)
        {
            ModelName = modelName;
            FullPath = fullPath;
            ResultType = resultType;
        }

        /// <summary>
        /// Turns the load result into a fixed English sentence; any value not listed gives an empty
        /// string.
        /// </summary>
        public string Message
        {
            get
            {
                switch (ResultType)
                {
                    case LinkLoadResultType.LinkNotFound:
                        return "The linked model could not be found.";

                    case LinkLoadResultType.CyclicalLink:
                        return "Either the linked model and its host document are both locals of the same central model, or one is a local and the other is its central.";

                    case LinkLoadResultType.LinkAlreadyOpen:
                        return "The linked model is already opened directly in Revit.";

                    case LinkLoadResultType.EncounterError:
                        return "An error occurred trying to read the linked model. It could happen if a wrong link type is trying to be loaded.";

                    case LinkLoadResultType.LinkPathIsActiveModel:
                        return "The linked model has the same path as the currently active document.";

                    case LinkLoadResultType.LinkLoaded:
                        return "The linked model loaded correctly.";

                    case LinkLoadResultType.NotWorkshared:
                        return "Revit has not tried to load the link, possibly because it is a nested link and its parent failed to load.";

                    case LinkLoadResultType.PointCloudLinkIsObsolete:
                        return "Point cloud link loaded correctly but is obsolete and may be upgraded.";

                    case LinkLoadResultType.ExternalAddInMissing:
                        return "The external add-in required to load this link model could not be found.";

                    case LinkLoadResultType.DuplicateLink:
                        return "Revit already has a link with the input location, so no new link can be created.";

                    case LinkLoadResultType.AlreadyLoaded:
                        return "Revit already has a link with the input location, so the same link is been reused.";

                    case LinkLoadResultType.ViewReferenceInvalid:
                        return "The link previously had an invalid view reference and either no new view was provided or the input view was not usable for linking CAD files.";

                    case LinkLoadResultType.UnknownError:
                        return "An unknown error occurred.";

                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Path and message joined by a colon and a newline, for example "C:\Models\Site.rvt:\nThe
        /// linked model could not be found.".
        /// </summary>
        public string FullDescription
        {
            get
            {
                return FullPath + ":\n" + Message;
            }
        }
    }
}
