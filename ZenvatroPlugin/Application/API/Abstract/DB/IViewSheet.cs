/*
 * Declares a sheet view whose sheet number can be read and changed.
 */
namespace ZenvatroPlugin.Application.API.Abstract.DB;

public interface IViewSheet : IView
{
    string SheetNumber { get; set; }
}
