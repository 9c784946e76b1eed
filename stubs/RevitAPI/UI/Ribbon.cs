// Stand-in for Revit's API (the add-in's start and its ribbon: UIControlledApplication, tabs, panels, buttons,
// themes): the ribbon is kept in memory, so that a host can list what an add-in built.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public partial class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> _tabs = new Dictionary<string, List<RibbonPanel>>();

        public UIControlledApplication(ApplicationServices.ControlledApplication controlledApplication) { ControlledApplication = controlledApplication; }

        public ApplicationServices.ControlledApplication ControlledApplication { get; }

        /// <summary>Stand-in only: the tabs made by the add-ins, with their panels.</summary>
        public IReadOnlyDictionary<string, List<RibbonPanel>> Tabs => _tabs;

        public void CreateRibbonTab(string tabName)
        {
            if (_tabs.ContainsKey(tabName)) throw new Exceptions.ArgumentException($"The tab {tabName} already exists.");
            _tabs[tabName] = new List<RibbonPanel>();
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!_tabs.TryGetValue(tabName, out var panels)) throw new Exceptions.ArgumentException($"The tab {tabName} does not exist.");
            if (panels.Any(p => p.Name == panelName)) throw new Exceptions.ArgumentException($"The panel {panelName} already exists.");
            var panel = new RibbonPanel(panelName);
            panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) => _tabs.TryGetValue(tabName, out var panels) ? panels.ToList() : throw new Exceptions.ArgumentException($"The tab {tabName} does not exist.");
    }

    public enum ContextualHelpType { None, Url, ChmFile, ContextId }

    public partial class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath) { HelpType = helpType; HelpPath = helpPath; }
        public ContextualHelpType HelpType { get; }
        public string HelpPath { get; }
    }

    public abstract partial class RibbonItemData
    {
        protected RibbonItemData(string name, string text) { Name = name; Text = text; }
        public string Name { get; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
        internal ContextualHelp Help { get; private set; }
        public void SetContextualHelp(ContextualHelp help) => Help = help;
        internal abstract RibbonItem Create();
    }

    public partial class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text) { AssemblyName = assemblyName; ClassName = className; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string AvailabilityClassName { get; set; }
        internal override RibbonItem Create() => new PushButton(this);
    }

    public partial class PulldownButtonData : RibbonItemData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
        internal override RibbonItem Create() => new PulldownButton(this);
    }

    public partial class SplitButtonData : PulldownButtonData
    {
        public SplitButtonData(string name, string text) : base(name, text) { }
        internal override RibbonItem Create() => new SplitButton(this);
    }

    public abstract partial class RibbonItem
    {
        protected RibbonItem(RibbonItemData data) { Name = data.Name; ItemText = data.Text; ToolTip = data.ToolTip; Image = data.Image; LargeImage = data.LargeImage; }
        public string Name { get; }
        public string ItemText { get; set; }
        public string ToolTip { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
    }

    public partial class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data) : base(data) { ClassName = data.ClassName; AvailabilityClassName = data.AvailabilityClassName; AssemblyName = data.AssemblyName; }
        public string ClassName { get; }
        public string AssemblyName { get; }
        public string AvailabilityClassName { get; set; }
    }

    public partial class PulldownButton : RibbonItem
    {
        private readonly List<PushButton> _items = new List<PushButton>();
        internal PulldownButton(RibbonItemData data) : base(data) { }
        public PushButton AddPushButton(PushButtonData data) { var button = new PushButton(data); _items.Add(button); return button; }
        public IList<PushButton> GetItems() => _items.ToList();
    }

    public partial class SplitButton : PulldownButton
    {
        internal SplitButton(SplitButtonData data) : base(data) { }
        public bool IsSynchronizedWithCurrentItem { get; set; } = true;
    }

    public partial class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();
        internal RibbonPanel(string name) { Name = name; }
        public string Name { get; }
        /// <summary>
        /// An item whose name is already in the panel is added again in this stub, whereas Revit
        /// throws an ArgumentException for the duplicate name.
        /// </summary>
        public RibbonItem AddItem(RibbonItemData data) { var item = data.Create(); _items.Add(item); return item; }
        public IList<RibbonItem> GetItems() => _items.ToList();
    }

    public enum UITheme { Light, Dark }

    public static partial class UIThemeManager
    {
        /// <summary>Revit's theme; the host may set it in the stand-in.</summary>
        public static UITheme CurrentTheme { get; set; } = UITheme.Light;
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class ControlledApplication
    {
        /// <summary>
        /// The version is fixed at 2025 unless the host sets it in this stub, whereas in Revit
        /// these values are read-only and report the running release.
        /// </summary>
        public string VersionNumber { get; set; } = "2025";
        public string VersionBuild { get; set; } = "25.0.0.0";
        public string VersionName => "Autodesk Revit " + VersionNumber;
    }
}
