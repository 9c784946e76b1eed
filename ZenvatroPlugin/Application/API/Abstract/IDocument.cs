/*
 * Declares a model document and what it exposes: flags for its file and editing state, its project
 * information, its active views and its owning application. It also has calls that hand out
 * helpers working on it: an element finder, named transactions and transaction groups, and a
 * data-storage manager. It can look up linked documents, parameter elements and definitions.
 */
using System;
using System.Collections.Generic;
using ZenvatroPlugin.Application.API.Abstract.DB;

namespace ZenvatroPlugin.Application.API.Abstract;

/// <summary>A model document.</summary>
public interface IDocument
{
    bool IsFamilyDocument { get; }
    string PathName { get; }
    string Title { get; }
    bool IsModifiable { get; }
    bool IsModified { get; }
    bool IsReadOnly { get; }
    bool IsReadOnlyFile { get; }
    bool IsLinked { get; }
    bool IsWorkshared { get; }
    bool IsDetached { get; }
    bool IsValidObject { get; }
    bool IsModelInCloud { get; }
    bool ReactionsAreUpToDate { get; }
    IProjectInfo ProjectInformation { get; }
    Guid WorksharingCentralGUID { get; }
    IView ActiveGraphicalView { get; }
    IView ActiveView { get; }
    /// <summary>
    /// Leads back to the host, whose ActiveDocument is a user-interface document rather than an
    /// IDocument.
    /// </summary>
    IApplication Application { get; }

    /// <summary>The loaded documents of the links that are not nested links.</summary>
    IList<IDocument> GetLinkedDocuments();
    IFilteredElementProvider GetFilteredElementProvider();
    void Regenerate();
    ITransaction GetTransaction(string message);
    ITransactionGroup GetTransactionGroup(string message);
    IParameterElement GetParameterElement(int parameterId);
    bool ContainsDefinition(IDefinition definition);
    IDataStorageManager GetDataStorageManager();
}
