/*
 * Wraps a Revit UIView, exposing its view id as an int and allowing the view to be closed.
 */
using Autodesk.Revit.UI;
using ZenvatroPlugin.Application.API.Abstract.DB;
using ZenvatroPlugin.Application.API.Abstract.Exceptions;
using SyvoVex.Services.Common;
using System;
using AdaptorEx = Autodesk.Revit.Exceptions;

namespace SyvoVex.Adaptors.DB
{
    internal class UIViewAdaptor : IUIView
    {
        private readonly UIView _uiView;
        public UIViewAdaptor(UIView uiView)
        {
            _uiView = uiView ?? throw new ArgumentNullException(nameof(uiView));
        }

        public int ViewId => _uiView.ViewId.GetIntValue();

        public void Close()
        {
            try
            {
                _uiView.Close();
            }
            catch (AdaptorEx.InvalidOperationException ex)
            {
                // Revit's InvalidOperationException is rethrown as CloseViewFailedException,
                // keeping the message and the inner exception. Other exception types pass through
                // unchanged.
                throw new CloseViewFailedException(ex.Message, ex);
            }
        }
    }
}
