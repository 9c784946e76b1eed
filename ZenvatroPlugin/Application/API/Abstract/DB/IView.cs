/*
 * Declares a view: a model element that also carries a title.
 */
namespace ZenvatroPlugin.Application.API.Abstract.DB;

public interface IView : IElement
{
    string Title { get; }
}
