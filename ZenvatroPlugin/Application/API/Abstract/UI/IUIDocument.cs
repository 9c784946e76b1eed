using System.Collections.Generic;
using ZenvatroPlugin.Application.API.Abstract.DB;

namespace ZenvatroPlugin.Application.API.Abstract.UI;

/// <summary>A document open in the user interface.</summary>
public interface IUIDocument
{
    IDocument Document { get; }
    IView ActiveView { get; set; }
    IList<IUIView> GetOpenUIViews();
}
