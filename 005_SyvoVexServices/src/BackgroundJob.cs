/*
 * Mutable description of one background job. It holds the target project and model, cloud
 * identifiers, the schedules, sheets and sheet sets to process, file paths and a comment. A job
 * built with the parameterless constructor starts with empty collections and empty or zero values,
 * so none of its members is null.
 */
using System;
using System.Collections.Generic;

namespace SyvoVex.Services;

public class BackgroundJob
{
    public long ProjectId { get; set; } = 0;
    public string ModelPathName { get; set; } = string.Empty;
    public Guid CloudModelGUID { get; set; } = Guid.Empty;
    public Guid CloudProjectGUID { get; set; } = Guid.Empty;
    public string CloudRegion { get; set; } = string.Empty;
    public IList<string> ScheduleUniqueIds { get; set; } = new List<string>();
    public IDictionary<string, IEnumerable<string>> LinkedScheduleUniqueIds { get; set; } = new Dictionary<string, IEnumerable<string>>();
    public IList<string> SheetUniqueIds { get; set; } = new List<string>();
    public IDictionary<string, IEnumerable<string>> LinkedSheetUniqueIds { get; set; } = new Dictionary<string, IEnumerable<string>>();
    public IList<string> SheetSetNames { get; set; } = new List<string>();
    public IList<string> FilePaths { get; set; } = new List<string>();
    public string Comment { get; set; } = string.Empty;
    public BackgroundJob() { }
}
