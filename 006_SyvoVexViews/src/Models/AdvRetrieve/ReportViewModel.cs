/*
 * Backs the final report step of the retrieve wizard. It holds the retrieve config, which must not
 * be null, along with a report tree and a list of linked-model entries that are assigned after
 * construction. Each of these setters raises PropertyChanged. Two commands open the info and help
 * windows as resizable dialogs, and the command parameter sets the dialog owner. All navigation is
 * disabled, and only the Report and Close buttons are visible.
 */
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Import;
using SyvoVex.Views.Import.Children;
using SyvoVex.Views.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using SyvoVex.Views.Models.Import;

namespace SyvoVex.Views.Models.AdvRetrieve
{
    public class ReportViewModel : IRetrieveStepViewModel, INotifyPropertyChanged
    {
        private readonly RetrieveConfig _config;

        private List<ReportOpeningTreeViewNode> _reportOpeningTreeViewNodes;
        private List<ReportOnModelViewModel> _linkedModelsLastUpdateList;
        public ReportViewModel(RetrieveConfig config)
        {
            // Throws ArgumentNullException when the config is null, so Config is never null once
            // the object exists.
            _config = config ?? throw new ArgumentNullException(nameof(config));
        }


        public RetrieveConfig Config => _config;
        /// <summary>
        /// Assigned from outside after construction. The setter raises PropertyChanged so bound
        /// views pick up the new report tree.
        /// </summary>
        public List<ReportOpeningTreeViewNode> ReportOpeningTreeViewNodes
        {
            get { return _reportOpeningTreeViewNodes; }
            set
            {
                _reportOpeningTreeViewNodes = value;
                OnPropertyChanged(nameof(ReportOpeningTreeViewNodes));
            }
        }

        /// <summary>
        /// Works like the report tree: replacing the whole list raises PropertyChanged, and a
        /// change inside the existing list does not.
        /// </summary>
        public List<ReportOnModelViewModel> LinkedModelsLastUpdateList
        {
            get { return _linkedModelsLastUpdateList; }
            set
            {
                _linkedModelsLastUpdateList = value;
                OnPropertyChanged(nameof(LinkedModelsLastUpdateList));
            }
        }


        /// <summary>
        /// The expression body builds a new Command on every read. The command parameter becomes
        /// the dialog owner, and any parameter that is not a Window passes null as the owner.
        /// </summary>
        public ICommand InfoCommand => new Command(o =>
        {
            var wnd = new ReportInfoWindow();
            var owner = o as Window;
            ViewService.ShowDialogWindow(wnd, ResizeMode.CanResize, owner);
        });

        /// <summary>
        /// Same pattern as InfoCommand, but it opens the help window.
        /// </summary>
        public ICommand HelpCommand => new Command(o =>
        {
            var wnd = new ReportHelpWindow();
            var owner = o as Window;
            ViewService.ShowDialogWindow(wnd, ResizeMode.CanResize, owner);
        });


        public event PropertyChangedEventHandler PropertyChanged;


        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region interface

        /// <summary>
        /// On this final step Next, Previous and Skip are all off, so the wizard's navigation
        /// cannot move away from it.
        /// </summary>
        public bool CanNext => false;

        public bool CanPrevious => false;

        public bool SkipStep => false;

        public Visibility NextVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }
        public Visibility PreviousVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }
        public Visibility CancelVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }
        public Visibility SkipVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Report and Close are the only buttons in this step's visibility set that are shown.
        /// </summary>
        public Visibility ReportVisibility
        {
            get
            {
                return Visibility.Visible;
            }
        }
        public Visibility CloseVisibility
        {
            get
            {
                return Visibility.Visible;
            }
        }
        public Visibility AddProjectVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }
        public Visibility RetrieveVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }

        public Visibility UserPreferencesCheckBoxVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }
        #endregion interface
    }
}
