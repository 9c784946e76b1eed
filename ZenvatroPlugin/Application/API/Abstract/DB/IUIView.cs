namespace ZenvatroPlugin.Application.API.Abstract.DB;

/// <summary>A view window open in the user interface.</summary>
public interface IUIView
{
    int ViewId { get; }

    /// <exception cref="Exceptions.CloseViewFailedException">The view could not be closed.</exception>
    void Close();
}
