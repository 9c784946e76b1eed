using System;

namespace ZenvatroPlugin.Application.API.Abstract.DB;

/// <summary>Receives the failure messages of a transaction that rolls back on failures.</summary>
public delegate void PreprocessorHandler(string message);

public interface ITransaction : IDisposable
{
    /// <summary>Raised after <see cref="StartRollBackAllFailures"/> when failures roll the transaction back.</summary>
    event PreprocessorHandler FailureOccured;

    void Start();

    /// <summary>Makes any failure roll the transaction back and raise <see cref="FailureOccured"/>.</summary>
    void StartRollBackAllFailures();
    void Commit();
    void Commit(ITransactionFailureHandlingOptions options);
    void RollBack();
    ITransactionFailureHandlingOptions GetFailureHandlingOptions();
    void SetFailureHandlingOptions(ITransactionFailureHandlingOptions options);
}
