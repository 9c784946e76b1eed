/*
 * The steps sit in a fixed list, and _stepIndex picks CurrentStep. Next and Previous move the
 * index and raise PropertyChanged so the view shows the new step. Retrieving runs
 * StaticScheduleRetrieveCommand, whose ConfigUpdated event makes the config report an update.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using ZenvatroPlugin.Application.API.Abstract.Services;
using SyvoVex.Models.StaticSchedule;
using SyvoVex.Services.Abstract;
using SyvoVex.Views.ExternalEventProcessing;
using SyvoVex.Views.Models;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.StaticSchedule;
using SyvoVex.Views.Models.StaticSchedule.Commands;

namespace SyvoVex.Views.Manager
{
    /// <summary>
    /// Host of the Static Schedule window: walks its steps (project, new or existing schedule, schedule names, data
    /// options, review) and runs <see cref="StaticScheduleRetrieveCommand"/>, whose results fill the report.
    /// </summary>
    public class StaticScheduleManager : INotifyPropertyChanged
    {
        private readonly List<IStaticScheduleStepViewModel> _steps;
        private readonly IBraledorService _braledorService;
        private int _stepIndex;

        public StaticScheduleManager(StaticScheduleConfig config, IBraledorService braledorService, RevitEventHandler revitEventHandler, IConfigurationManager configuration)
        {
            Config = config;
            _braledorService = braledorService;
            // Done before the steps are built, since all of them receive this config.
            config.ScheduleCreationOptions ??= new KeyScheduleCreationOptions();
            ProjectStep = new SelectProjectViewModel(config, braledorService, revitEventHandler);
            _steps = new List<IStaticScheduleStepViewModel>
            {
                ProjectStep,
                new SelectOptionViewModel(config),
                new SelectScheduleViewModel(config),
                new SelectDataViewModel(config),
                new ReviewViewModel(config)
            };
            RetrieveStaticScheduleCommand = new StaticScheduleRetrieveCommand(config, braledorService, revitEventHandler, configuration);
            RetrieveStaticScheduleCommand.ConfigUpdated += (o, e) => config.OnReportUpdated();
        }

        public StaticScheduleConfig Config { get; }
        internal SelectProjectViewModel ProjectStep { get; }
        public StaticScheduleRetrieveCommand RetrieveStaticScheduleCommand { get; }
        public IStaticScheduleStepViewModel CurrentStep => _steps[_stepIndex];

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each get returns a new Command. With five steps, Next is enabled only for indexes 0 to 3
        /// and only while the current step allows it.
        /// </summary>
        public ICommand NextCommand => new Command(o =>
        {
            // The project selection is saved before the index moves past the project step.
            if (CurrentStep == ProjectStep)
                ProjectStep.SaveSelectionCommand.Execute(o);
            MoveTo(_stepIndex + 1);
        }, o => CurrentStep.CanNext && _stepIndex < _steps.Count - 1);

        public ICommand PreviousCommand => new Command(o => MoveTo(_stepIndex - 1), o => CurrentStep.CanPrevious && _stepIndex > 0);

        /// <summary>
        /// Enabled only until the config says the report is ready.
        /// </summary>
        public ICommand RetrieveCommand => new Command(o => RetrieveStaticScheduleCommand.Execute(o), o => !Config.IsReportReady);

        public ICommand CancelCommand => new Command(o =>
        {
            // The metric names the step the user was on by its class name, logged before the
            // window closes.
            _braledorService.LogWizardCancelledMetric("Static Schedule", CurrentStep.GetType().Name, Config.ProjectId);
            (o as Window)?.Close();
        });

        public ICommand CloseCommand => new Command(o => (o as Window)?.Close());

        private void MoveTo(int index)
        {
            // MoveTo does not check bounds; the CanExecute checks of Next and Previous keep the
            // index within the list. Entering the review step refreshes it first.
            _stepIndex = index;
            (CurrentStep as ReviewViewModel)?.Update();
            OnPropertyChanged(nameof(CurrentStep));
        }

        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
