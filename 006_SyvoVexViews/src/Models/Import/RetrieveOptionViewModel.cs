/*
 * Backs a dialog shown before retrieval that chooses between saving locally and saving to the
 * cloud service. Both choices share one field, _saveLocally, so SaveToCloud is always its inverse,
 * and each setter raises notices for every property derived from it. DoIsSignedInCheck asks the
 * service whether the user is signed in and feeds SaveToCloudAvailability, which forces local
 * saving and shows the login area when the cloud is not available. ContinueRetrieveProcess becomes
 * true only through NextCommand, which lets a caller tell Next apart from the other ways the
 * window can close.
 */
using ZenvatroPlugin.Application.API.Abstract.Services;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Services.Classes;
using SyvoVex.Services.Common;
using SyvoVex.Views.Common;
using SyvoVex.Views.Models.Common;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace SyvoVex.Views.Models.Import
{
    public class RetrieveOptionViewModel : INotifyPropertyChanged
    {
        private readonly IConfigurationManager _configurationManager;
        protected readonly IBraledorService _braledorService;
        private ReminderConfigModel _config;

        public IViewService ViewService { get; set; }
        public RetrieveOptionViewModel(
            IConfigurationManager configurationManager,
            IViewService viewService, 
            IBraledorService braledorService)
        {
            // Only configurationManager must be non-null; viewService and braledorService are
            // stored as given, although DoIsSignedInCheck needs braledorService.
            _configurationManager = configurationManager ?? throw new ArgumentNullException(nameof(configurationManager));
            ViewService = viewService;
            _braledorService = braledorService;
            // The reminder settings are loaded once here, so the DoShowDataExchangeOptions setter
            // has an object to change even if the getter has not run yet.
            _config = ReminderConfigFile.LoadConfig(Constants.ReminderConfig);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public ICommand CloseCommand
        {
            get
            {
                return new Command(o =>
                {
                    // The window closes only when the user confirms the prompt, and
                    // ContinueRetrieveProcess stays false either way.
                    if (WindowConfirmDialogHelper.IsUserApproveCancelation(
                        ViewService, 
                        "Cancel Retrieve Process", 
                        "Would you like to cancel the retrieval process and close the session?"))
                    {
                        (o as Window)?.Close();
                    }
                });
            }
        }

        public ICommand NextCommand
        {
            get
            {
                return new Command(o =>
                {
                    // The flag is set before the window closes, so it already reads true once the
                    // window is gone; CloseCommand never sets it.
                    ContinueRetrieveProcess = true;
                    (o as Window)?.Close();
                });
            }
        }

        public bool ContinueRetrieveProcess { get; set; } = false;
        private bool _saveLocally = false;
        public bool SaveLocally
        {
            get
            {
                return _saveLocally;
            }

            set
            {
                _saveLocally = value;
                // SaveToCloud and NextButtonEnabled are derived from the same field, so they are
                // notified together with SaveLocally.
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("SaveLocally"));
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("SaveToCloud"));
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("NextButtonEnabled"));
            }
        }

        public bool SaveToCloud
        {
            get
            {
                return !_saveLocally;
            }

            set
            {
                // No separate cloud field exists: setting SaveToCloud to true stores false in
                // _saveLocally, which SaveLocally then reports.
                _saveLocally = !value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("SaveLocally"));
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("SaveToCloud"));
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("NextButtonEnabled"));
            }
        }
        private bool _saveToCloudAvailability = false;
        public bool SaveToCloudAvailability
        {
            get
            {
                return _saveToCloudAvailability;
            }

            set
            {
                _saveToCloudAvailability = value;

                // When the cloud is unavailable, local saving is forced on and the login area is
                // shown. When it is available, only the login area is hidden and the current save
                // choice is kept. Both backing fields are written directly and all five notices
                // are raised afterwards.
                if (!_saveToCloudAvailability)
                {
                    _loginVisibility = Visibility.Visible;
                    _saveLocally = true;
                }
                else
                {
                    _loginVisibility = Visibility.Collapsed;
                }

                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("LoginVisibility"));
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("SaveLocally"));
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("SaveToCloud"));
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("SaveToCloudAvailability"));
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("NextButtonEnabled"));
            }
        }

        /// <summary>
        /// Starts false, because both fields start false. After an availability check it is true in
        /// either case, since unavailability forces local saving; it becomes false again only if
        /// SaveToCloud is then set true while the cloud is unavailable.
        /// </summary>
        public bool NextButtonEnabled { 
            get {
                return _saveToCloudAvailability || _saveLocally;
            } 
        }

        public void DoIsSignedInCheck()
        {
            // The setter is used rather than the field, so the login and save notices fire. The
            // call throws if the service was passed in as null.
            SaveToCloudAvailability = _braledorService.IsSignedIn();
        }

        private Visibility _loginVisibility = Visibility.Visible;
        public Visibility LoginVisibility 
        {
            get
            {
                return _loginVisibility;
            }

            set
            {
                _loginVisibility = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("LoginVisibility"));
            }
        }

        public ICommand LoginCommand { get; set; }
        public ICommand LearnMoreCommand {
            get
            {
                return new Command(o =>
                {
                    // The URL is read from the LearnBraledorDataExchange setting each time the
                    // command runs.
                    ProcessHelper.NavigateByUrl(_configurationManager.GetSetting("LearnBraledorDataExchange"));
                });
            }
        }

        public bool DoShowDataExchangeOptions
        {
            get
            {
                // Reloads the file on every read and replaces _config, so the setter writes back
                // the most recently loaded copy. The result is the inverse of the stored flag: a
                // stored false reads as true.
                _config = ReminderConfigFile.LoadConfig(Constants.ReminderConfig);
                return !_config.ShowDataExchangeOptionsView;
            }

            set
            {
                // The value is inverted to match the getter, and the file is written immediately
                // on every set.
                _config.ShowDataExchangeOptionsView = !value;
                ReminderConfigFile.SaveConfig(_config, Constants.ReminderConfig);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DoShowDataExchangeOptions)));
            }
        }
    }
}
