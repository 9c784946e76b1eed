namespace ZenvatroPlugin.Application.API.Abstract.DB;

public interface ITransactionFailureHandlingOptions
{
    /// <summary>Returns options that use <paramref name="preprocessor"/>.</summary>
    ITransactionFailureHandlingOptions SetFailuresPreprocessor(ITransactionFailurePreprocessor preprocessor);
}

/// <summary>A host failures preprocessor handed to <see cref="ITransactionFailureHandlingOptions"/>.</summary>
public interface ITransactionFailurePreprocessor
{
}
