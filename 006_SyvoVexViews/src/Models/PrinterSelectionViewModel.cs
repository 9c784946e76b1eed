/*
 * A wizard step's view model that lets the user pick how data is submitted, by reading and writing
 * the SkipPDFPrinting and SkipFileSelection flags on the shared ExportConfig. Three boolean
 * properties map radio-style choices onto pairs of those flags. Setting one to true goes through
 * SetSubmissionMode, which raises change notifications for all three so bound controls refresh
 * together. Fixed visibility and navigation properties show only Next, Previous and Cancel.
 * Commands close the window passed as parameter or open a modal help dialog listing which sheets
 * to send.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using Autodesk.Revit.DB;

using SyvoVex.Services;
using SyvoVex.Views.Export;
using SyvoVex.Views.Export.Children;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.Export;

namespace SyvoVex.Views.Models;
public class PrinterSelectionViewModel : ISendStepViewModel, IStepViewModel, INotifyPropertyChanged
{
    private Document _document;
    private ExportConfig _config;
    /// <summary>
    /// Set once in the constructor; selects which text PrinterDescriptionLine returns.
    /// </summary>
    private bool _isOnline;

    public PrinterSelectionViewModel(Document document, ExportConfig config, bool isOnline)
    {
        LoggerService.LogInfo("PrinterSelectionViewModel initialization started");
        this._document = document;

        // Goes through the property setter, but no handler can be subscribed while the constructor
        // runs, so no notification reaches anyone here.
        Config = config;

        LoggerService.LogInfo("PrinterSelectionViewModel initialization finished");
        this._isOnline = isOnline;
    }

    /// <summary>
    /// Replacing the config notifies only Config; the three mode properties read _config on each
    /// get but are not announced again.
    /// </summary>
    public ExportConfig Config
    {
        get
        {
            return _config;
        }
        set
        {
            _config = value;

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Config)));
        }
    }

    /// <summary>
    /// The view model acts as its own settings view model.
    /// </summary>
    public INotifyPropertyChanged SettingsViewModel
    {
        get
        {
            return this;
        }
    }

    public string SettingsApplyButtonText
    {
        get
        {
            return "BACK";
        }
    }

    /// <summary>
    /// The settings apply button, labelled BACK, runs the same close action as CloseCommand.
    /// </summary>
    public ICommand SettingsApplyCommand
    {
        get
        {
            return CloseCommand;
        }
    }

    /// <summary>
    /// A new Command is built on every get; a parameter that is not a Window is ignored.
    /// </summary>
    public ICommand CloseCommand
    {
        get
        {
            return new Command(o =>
            {
                if (o is Window window)
                    window.Close();
            });
        }
    }

    #region printing options
    /// <summary>
    /// True only when both flags are false. The three getters cover three of the four flag pairs;
    /// with SkipPDFPrinting false and SkipFileSelection true, all three read false.
    /// </summary>
    public bool PrintIndividualSheets
    {
        get
        {
            return !_config.SkipPDFPrinting && !_config.SkipFileSelection;
        }
        // Setting false is ignored, so unchecking one option never resets the flags; only choosing
        // an option changes the mode.
        set
        {
            if (value)
            {
                SetSubmissionMode(false, false);
            }
        }
    }

    public bool PrintAnySheets
    {
        get
        {
            return _config.SkipPDFPrinting && !_config.SkipFileSelection;
        }
        set
        {
            if (value)
            {
                SetSubmissionMode(true, false);
            }
        }
    }

    public bool SkipSheetsAndFiles
    {
        get
        {
            return _config.SkipPDFPrinting && _config.SkipFileSelection;
        }
        set
        {
            if (value)
            {
                SetSubmissionMode(true, true);
            }
        }
    }

    /// <summary>
    /// Writes both flags, then notifies all three properties because each getter depends on both
    /// flags. For example, choosing SkipSheetsAndFiles sets (true, true), after which
    /// PrintIndividualSheets and PrintAnySheets read false.
    /// </summary>
    private void SetSubmissionMode(bool skipPdfPrinting, bool skipFileSelection)
    {
        _config.SkipPDFPrinting = skipPdfPrinting;
        _config.SkipFileSelection = skipFileSelection;

        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PrintIndividualSheets)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PrintAnySheets)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SkipSheetsAndFiles)));
    }
    #endregion

    /// <summary>
    /// Fixed step buttons: Next, Previous and Cancel are shown. The rest are Hidden, which in WPF
    /// keeps their layout space.
    /// </summary>
    public Visibility NextVisibility
    {
        get
        {
            return Visibility.Visible;
        }
    }

    public Visibility PreviousVisibility
    {
        get
        {
            return Visibility.Visible;
        }
    }

    public Visibility CancelVisibility
    {
        get
        {
            return Visibility.Visible;
        }
    }

    public Visibility SkipVisibility
    {
        get
        {
            return Visibility.Hidden;
        }
    }

    public Visibility SendVisibility
    {
        get
        {
            return Visibility.Hidden;
        }
    }

    public Visibility SaveVisibility
    {
        get
        {
            return Visibility.Hidden;
        }
    }

    public Visibility ReportVisibility
    {
        get
        {
            return Visibility.Hidden;
        }
    }

    public Visibility CloseVisibility
    {
        get
        {
            return Visibility.Hidden;
        }
    }

    public Visibility UserPreferencesCheckBoxVisibility
    {
        get
        {
            return Visibility.Hidden;
        }
    }

    /// <summary>
    /// Navigation is never blocked, and this step is never skipped.
    /// </summary>
    public bool CanNext
    {
        get
        {
            return true;
        }
    }

    public bool CanPrevious
    {
        get
        {
            return true;
        }
    }

    public bool SkipStep
    {
        get
        {
            return false;
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Depends only on _isOnline, so it never raises a change notification.
    /// </summary>
    public string PrinterDescriptionLine
    {
        get
        {
            if (!_isOnline)
                return $"data is submitted to the local folder.";
            return "data is submitted to Braledor.";
        }
    }

    /// <summary>
    /// Opens the help dialog owned by mainWindow so it stays above it; ShowDialog blocks until the
    /// dialog closes.
    /// </summary>
    internal static void ShowViewMore(Window mainWindow, ViewMoreViewModel viewModel)
    {
        ViewMoreWindow viewMoreWindow = new ViewMoreWindow
        {
            Owner = mainWindow
        };

        viewModel.ViewSizeToContent = SizeToContent.WidthAndHeight;
        viewMoreWindow.DataContext = viewModel;
        viewMoreWindow.ShowDialog();
    }

    public ICommand ViewMoreCommand
    {
        get
        {
            return new Command(o =>
            {
                // The parameter is cast directly to Window, so any other object throws here.
                ShowViewMore((Window)o, new ViewMoreViewModel(
                    "Select the appropriate drawing sheets to send to Braledor:\n" +
                    "- Life Safety\n" +
                    "- Site Plan drawing\n" +
                    "- Floor Plan sheets (Overall & Enlarged)\n" +
                    "- Door schedule sheet(s) (Details & Elevations)\n" +
                    "- Any door related sheets"));
            });
        }
    }

    public void UpdateSelections()
    {
    }
}
