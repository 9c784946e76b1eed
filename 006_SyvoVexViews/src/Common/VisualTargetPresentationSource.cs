using System.Windows;
using System.Windows.Media;

namespace SyvoVex.Views.Common
{
    /// <summary>
    /// A presentation source for a visual tree that lives on another thread than its host: the tree is shown through
    /// the <see cref="HostVisual"/> placed in the host's tree (see <see cref="AnimatedLogo"/>).
    /// </summary>
    public class VisualTargetPresentationSource : PresentationSource
    {
        private readonly VisualTarget _visualTarget;

        public VisualTargetPresentationSource(HostVisual hostVisual)
        {
            _visualTarget = new VisualTarget(hostVisual);
        }

        public override Visual RootVisual
        {
            get => _visualTarget.RootVisual;
            set
            {
                var oldRoot = _visualTarget.RootVisual;
                _visualTarget.RootVisual = value;
                RootChanged(oldRoot, value);
                if (value is UIElement element)
                {
                    element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    element.Arrange(new Rect(element.DesiredSize));
                }
            }
        }

        public override bool IsDisposed => false;

        protected override CompositionTarget GetCompositionTargetCore() => _visualTarget;
    }
}
