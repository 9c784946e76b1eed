/*
 * A wizard step in which the user builds an ordered list of rules kept in a RulesConfigModel and
 * previews their combined result. Commands reset the list to the document's default rules, add,
 * remove and reorder rules. Removing while every rule is selected first asks for confirmation.
 * Changes to the config are followed by a group of notifications for Rules, RuleName and the two
 * visibility properties, so bindings that depend on whether any rule exists refresh together.
 * RuleSample turns the current rules into preview text using the first door of the room-door pair,
 * and it is refreshed whenever CanNext is read.
 */
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Views.Common;
using SyvoVex.Views.Export.Children;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.Export;
using SyvoVex.Views.Models.PlanTools.RDR;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;

namespace SyvoVex.Views.Models.PlanTools
{
    /// <summary>
    /// Implements both step interfaces so a wizard host can query the navigation flags; this step
    /// never allows going back, and loading is always allowed.
    /// </summary>
    public class RulesSelectionViewModel : IRDNStepViewModel, IStepViewModel, INotifyPropertyChanged
    {
        private RoomDoorViewModel _roomDoor;
        private string _ruleName;
        /// <summary>
        /// RefreshCommand and the RulesConfig setter replace this instance, so every command and
        /// property reads the field each time instead of keeping its own reference.
        /// </summary>
        private RulesConfigModel _rulesConfig; 
        private UIApplication _uIApplication;


        /// <summary>
        /// Starts from a freshly constructed RulesConfigModel, not the document defaults; those are
        /// loaded only when RefreshCommand runs.
        /// </summary>
        public RulesSelectionViewModel(UIApplication uIApplication, RoomDoorViewModel roomDoor)
        {
            _roomDoor = roomDoor;
            _uIApplication = uIApplication;
            _rulesConfig = new RulesConfigModel();
            
            RuleSampleObject = new RuleSample(roomDoor);
            _ruleName = "Default Rule";
        }


        #region IStepViewModels
        /// <summary>
        /// This getter has a side effect: each time it is queried, it recomputes the sample text
        /// from the current rules before it reports validity, so polling the flag keeps the preview
        /// up to date.
        /// </summary>
        public bool CanNext
        {
            get
            { 
                RuleSampleObject.Update(_rulesConfig);
                return _rulesConfig.IsValid();
            }
        }
        public bool CanPrevious
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Uses the same validity check as CanNext but does not refresh the sample.
        /// </summary>
        public bool CanSave
        {
            get
            {   
                return _rulesConfig.IsValid();
            }
        }
        public bool CanLoad
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// RemoveCommand reads this to decide whether deletion needs a confirmation dialog.
        /// </summary>
        public bool IsAllSelected
        {
            get { return _rulesConfig.IsAllSelected(); }
        }
        #endregion // IStepViewModels

        #region Commands

        public ICommand RefreshCommand
        {
            get
            {
                return new Command(argObj =>
                {
                    // Replaces the whole config with the defaults from the active document and
                    // then builds a new sample for the same room-door pair.
                    _rulesConfig = PlanToolService.GetDefaultRules(_uIApplication.ActiveUIDocument.Document);
                    RuleSampleObject = new RuleSample(_roomDoor);
                    RuleSampleObject.Update(_rulesConfig);
                    // RuleSampleObject is a plain auto-property, so this explicit notification is
                    // what makes bindings pick up the new sample instance.
                    OnPropertyChanged("RuleSampleObject");

                    _ruleName = "Default Rule";
                    OnPropertyChanged("Rules");
                    OnPropertyChanged("RulesConfig");
                    OnPropertyChanged("RuleName");
                    OnPropertyChanged("RulesEmptyVisibility");
                    OnPropertyChanged("RulesControlVisibility");
                });
            }            
        }

        public ICommand AddCommand
        {
            get
            {
                return new Command(argObj =>
                {
                    // The new rule is created against the active document; the notifications that
                    // follow hide the empty-state placeholder once the first rule exists.
                    _rulesConfig.AddRule(
                        new RuleModel(_uIApplication.ActiveUIDocument.Document)
                    );
                    OnPropertyChanged("RuleName");
                    OnPropertyChanged("RulesEmptyVisibility");
                    OnPropertyChanged("RulesControlVisibility");
                });
            }
        }

        public ICommand RemoveCommand
        {
            get
            {
                // When every rule is selected, removal waits for a confirmation dialog; otherwise
                // the active rule is removed at once. The command is enabled only while CanRemove
                // reports true.
                return new Command(o => 
                {
                    if(IsAllSelected)
                    {
                        ZenvatroMessageWindowViewModel messageRuleRemoval = new ZenvatroMessageWindowViewModel();

                        messageRuleRemoval.RightButtonText = "DELETE";
                        messageRuleRemoval.LeftButtonText = "CANCEL";
                        messageRuleRemoval.Header = "Confirm Rule Deletion";
                        messageRuleRemoval.Message = "Are you sure you want to clear all the" +
                        Environment.NewLine +
                        "rules you have created? This action" +
                        Environment.NewLine +
                        "cannot be undone.";

                        messageRuleRemoval.LeftButtonCommand = messageRuleRemoval.CloseCommand;
                        // The dialog passes its own window as the command parameter, so the
                        // handler removes the rules and then closes that window.
                        messageRuleRemoval.RightButtonCommand = new Command(obj =>
                        {
                            _rulesConfig.RemoveActive();

                            ((Window)obj).Close();

                            OnPropertyChanged("Rules");
                            OnPropertyChanged("RuleName");
                            OnPropertyChanged("RulesEmptyVisibility");
                            OnPropertyChanged("RulesControlVisibility");
                            
                            // After a confirmed clear, the preview shows a prompt instead of the
                            // last computed sample.
                            RuleSampleObject.RuleSampleValue = "Please create a rule";

                        });

                        // Modal: this call blocks until the dialog closes. The owner is the window
                        // passed to the command, or null when the parameter is not a Window.
                        ZenvatroMessageWindow.ShowDialog(messageRuleRemoval, o as Window);
                    }
                    else
                    {

                        _rulesConfig.RemoveActive();
                    }

                    // Raised on both paths. In the confirmation path it runs only after the modal
                    // dialog has returned.
                    OnPropertyChanged("CanNext");
                }
                    
                , o => _rulesConfig.CanRemove()); 
            }
        }

        #region "View More"

        public ICommand ViewMoreCommand
        {
            get
            {
                // Opens the help window with fixed guidance text; the second delegate makes the
                // command always executable.
                return new Command(
                    o => ShowViewMore(
                        (Window)o, 
                        new ViewMoreViewModel(
                            "Move each field type up or down the order to arrange the values in the preferred sequence.\n\nRefer to the Sample Results to see how the rule will be applied to the Mark number.")
                    ),
                    o => true
                );
            }
        }



        #endregion

        #region "Settings"

        /// <summary>
        /// Not assigned anywhere in this class; a caller must set it before it can be bound to.
        /// </summary>
        public ICommand ShowSettingsCommand { get; set; }

        /// <summary>
        /// Setting Owner keeps the help window over the main window, and ShowDialog blocks until
        /// the user closes it.
        /// </summary>
        internal static void ShowViewMore(Window mainWindow, ViewMoreViewModel viewModel)
        {
            var viewMoreWindow = new ViewMoreWindow

            {
                Owner = mainWindow,
                DataContext = viewModel
            };
            viewMoreWindow.ShowDialog();
        }

        #endregion

        public ICommand MoveUpCommand
        {
            get
            {
                // Each reorder command enables itself through the matching CanMoveRule check on
                // the config.
                return new Command(argObj =>
                {
                    _rulesConfig.MoveRuleUp();
                },
                argObj =>
                {
                    //forward arg to boolean methord to determine state of buttone
                    return _rulesConfig.CanMoveRuleUp();
                });
            }            
        }

        public ICommand MoveDownCommand
        {
            get
            {
                return new Command(argObj =>
                {
                    _rulesConfig.MoveRuleDown();
                }, 
                argObj =>
                {
                    return _rulesConfig.CanMoveRuleDown();
                });
            }
        }

        #endregion // Commands

        #region RulesConfig

        public RulesConfigModel RulesConfig
        {
            get { return _rulesConfig; }
            // Notifies the list, name and visibility bindings, but not CanNext or the sample,
            // which are refreshed the next time CanNext is read.
            set
            {
                _rulesConfig = value;

                OnPropertyChanged("Rules");
                OnPropertyChanged("RuleName");
                OnPropertyChanged("RulesEmptyVisibility");
                OnPropertyChanged("RulesControlVisibility");
            }
        }

        public IList<RuleModel> Rules
        {
            get 
            {
                return _rulesConfig?.Rules;
            }
            set
            {
                // Loads the given rules into the existing config instead of replacing the config
                // object.
                _rulesConfig.Load(value);

                OnPropertyChanged("Rules");
                OnPropertyChanged("RuleName");
                OnPropertyChanged("RulesEmptyVisibility");
                OnPropertyChanged("RulesControlVisibility");
            }
        }

        public string RuleName
        {
            get 
            {
                // When the list has no rules, a fixed placeholder is shown in place of the stored
                // name.
                if (!(bool)Rules?.Any()) { return "No rule has been applied";}
                return _ruleName; 
            }
            set
            {
                _ruleName = value;
                OnPropertyChanged("RuleName");
            }
        }

        public Visibility RulesEmptyVisibility
        {
            get
            {
                // RulesEmptyVisibility and RulesControlVisibility are always opposite: an empty
                // list shows the placeholder and collapses the controls, and any rule reverses
                // that.
                return !(bool)Rules?.Any() ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility RulesControlVisibility
        {
            get
            {
                return !(bool)Rules?.Any() ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        #endregion // RulesConfig



        #region INotifyPropertyChanged Impl

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion // INotifyPropertyChanged Impl

        /// <summary>
        /// Has no change notification; code that swaps the instance raises "RuleSampleObject"
        /// itself.
        /// </summary>
        public RuleSample RuleSampleObject { get; set; }



    }

    /// <summary>
    /// Preview text for the rules, computed against one door of a room-door pair.
    /// </summary>
    public class RuleSample : INotifyPropertyChanged
    {
        private readonly RoomDoorViewModel _roomDoor;

        private string _ruleSampleValue;
        public event PropertyChangedEventHandler PropertyChanged;
        private Visibility _ruleVisibility;


        public RuleSample(RoomDoorViewModel roomDoor)
        {
            _roomDoor = roomDoor;
        }

        public Visibility RuleVisibility
        {
            get { return _ruleVisibility; }
            set { _ruleVisibility = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RuleVisibility")); 
            }
        }


        public string RuleSampleValue
        {
            get { return _ruleSampleValue; }
            set {
                _ruleSampleValue = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RuleSampleValue")); 
            }
        }

        /// <summary>
        /// When the config is valid and a room-door pair exists, each rule is evaluated for the
        /// door with index 0 and the room, and the pieces are joined in rule order; for example,
        /// rules that yield "101" and "A" give "101A". Otherwise the preview is hidden and the
        /// previous text is kept.
        /// </summary>
        public void Update(RulesConfigModel rulesConfig)
        {

            if (rulesConfig.IsValid() && _roomDoor !=null)
            {  
                List<string> ruleList = new List<string>();

                // Both branches pick the first door; the Single call covers the case where there
                // is exactly one.
                var door = _roomDoor.Doors.Count.Equals(1) ? _roomDoor.Doors.Single() : _roomDoor.Doors.First();

                foreach (var rule in rulesConfig.Rules)
                {
                    ruleList.Add(PlanToolService.GetRuleValueFor(rule, door.RvtDoorInstance, 0, _roomDoor.RvtRoom));
                }

                RuleSampleValue = string.Concat(ruleList);
                RuleVisibility = Visibility.Visible;
                return;
            }
            // Hidden, unlike Collapsed, keeps the preview's layout space in WPF.
            RuleVisibility = Visibility.Hidden;
        }
    }
}
