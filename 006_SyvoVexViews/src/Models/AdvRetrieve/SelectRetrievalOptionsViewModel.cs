/*
 * Backs the wizard step where the user picks one of three retrieval options: Model, New or
 * Existing. The options are exposed as mutually exclusive booleans for radio-button binding, and
 * the choice is stored in the shared config's RetrievalOption. Every write through SelectedOption
 * immediately saves it to the Revit document through the persistence schema, using the config's
 * failures preprocessor. The constructor loads the previously saved option, and assigning it
 * writes it straight back.
 */
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using SyvoVex.Models.AdvRetrieve;
using SyvoVex.Services;
using SyvoVex.Views.AdvRetrieve;
using SyvoVex.Views.Export.Children;
using SyvoVex.Views.Import;
using SyvoVex.Views.Models.Common;
using SyvoVex.Views.Models.Export;
using SyvoVex.Views.Models.Import;

namespace SyvoVex.Views.Models.AdvRetrieve;
using CommonCommand = Common.Command;

public class SelectRetrievalOptionsViewModel : IAdvRetrieveStepViewModel
{
    /// <summary>
    /// Held as AdvRetrieveConfig but exposed as the base RetrieveConfig through Config.
    /// </summary>
    private AdvRetrieveConfig _config;
    private Autodesk.Revit.DB.Document _document;

    #region IRetrieveStepViewModel Interface

    public new Visibility NextVisibility
    {
        get
        {
            return Visibility.Visible;
        }
    }
    public new Visibility PreviousVisibility { get { return Visibility.Visible; } }
    public new Visibility CancelVisibility { get { return Visibility.Visible; } }
    public new Visibility SkipVisibility { get { return Visibility.Hidden; } }
    public new Visibility RetrieveVisibility { get { return Visibility.Hidden; } }
    public new Visibility ReportVisibility { get { return Visibility.Hidden; } }
    public new Visibility CloseVisibility { get { return Visibility.Hidden; } }
    public new Visibility UserPreferencesCheckBoxVisibility { get { return Visibility.Hidden; } }

    public new bool SkipStep => false;


    public RetrieveConfig Config { get { return _config; } }

    /// <summary>
    /// Both Next and Previous are always enabled for this step.
    /// </summary>
    public new bool CanNext { get { return true; } }
    public new bool CanPrevious { get { return true; } }

    #endregion

    public new event PropertyChangedEventHandler PropertyChanged;

    //save this as a selection option s
    private AdvRetrieveRetrievalOption SelectedOption
    {
        get { return _config.RetrievalOption; }
        set
        {
            _config.RetrievalOption = value;
            // Each assignment saves immediately, including the one made in the constructor.
            new AdvRetrieveRetrievalOptionPersistanceSchema().Save(_document, value, _config.FailuresPreprocessor);
        }
    }

    public bool Model
    {
        get { return SelectedOption == AdvRetrieveRetrievalOption.Model; }
        set
        {
            // Only true changes the selection, so a radio button turning false leaves it alone.
            // All three names are raised so every bound button re-reads its state.
            if (value)
                SelectedOption = AdvRetrieveRetrievalOption.Model; 
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Existing"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("New"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Model"));
        }
    }
    public bool New
    {
        get { return SelectedOption == AdvRetrieveRetrievalOption.New; }
        set
        {
            // Same pattern as Model: a true value selects New, then all three options are
            // re-notified.
            if (value)
                SelectedOption = AdvRetrieveRetrievalOption.New;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Existing"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("New"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Model"));
        }
    }
    public bool Existing
    {
        get { return SelectedOption == AdvRetrieveRetrievalOption.Existing; }
        set
        {
            // Same pattern as Model: a true value selects Existing, then all three options are
            // re-notified.
            if (value)
                SelectedOption = AdvRetrieveRetrievalOption.Existing;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Existing"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("New"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Model"));
        }
    }

    /// <summary>
    /// Static so other steps can reuse it; each get builds a command that opens a modal ViewMore
    /// dialog.
    /// </summary>
    public static ICommand ViewMoreCommand
    {
        get
        {
            return new CommonCommand(
                o => {
                    ViewMoreViewModel vm = new ViewMoreViewModel(
                        "Select from the list of available options to import data."
                    )
                    {
                        ButtonName = "CLOSE",
                        ViewSizeToContent = SizeToContent.WidthAndHeight
                    };

                    ViewMoreWindow vieww = new ViewMoreWindow();
                    // The "as" cast yields a null owner when the parameter is not a Window.
                    vieww.Owner = o as Window;
                    vieww.DataContext = vm;
                    vieww.ShowDialog();
                }
            );
        }
    }

    public SelectRetrievalOptionsViewModel(AdvRetrieveConfig config, Autodesk.Revit.DB.Document document)
    {
        _document = document;
        _config = config;
        // Restores the option saved in the document; the setter then saves it back and updates the
        // config.
        SelectedOption = new AdvRetrieveRetrievalOptionPersistanceSchema().Load(_document);
    }
}
