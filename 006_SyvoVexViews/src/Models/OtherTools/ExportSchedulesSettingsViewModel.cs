/*
 * Holds a three-way export choice (by category, separate or combined) as mutually exclusive flags
 * a WPF view can bind to, raising PropertyChanged so bindings refresh. Turning one flag on clears
 * the other two through their setters, which raise their own events; PreviousButtonEnabled follows
 * from whether any flag is set.
 */
using System.ComponentModel;
using System.Windows;

namespace SyvoVex.Views.Models.OtherTools;

public class ExportSchedulesSettingsViewModel : IExportSchedulesStepViewModel
{
    public ExportSchedulesSettingsViewModel()
    {
    
    }
    
    /// Previous button active or not
    public Visibility PreviousVisibility => Visibility.Collapsed;
    /// Save button
    public Visibility SaveVisibility => Visibility.Collapsed;
    /// Next button
    public Visibility NextVisibility =>Visibility.Collapsed;
    /// Cancel button
    public Visibility CancelVisibility => Visibility.Collapsed;
    /// Back button. Previous window
    public Visibility BackVisibility { get; }

    public const string ByCategorySettingsName = "By Category";
    public const string SeparatelySettingsName = "Separate";
    /// <summary>
    /// Combined raises its change event under this string, so it must match that property's name
    /// for bindings to update.
    /// </summary>
    public const string CombinedSettingsName = "Combined";
    
    /// <summary>
    /// Setting a flag to false leaves the others alone, so all three can be false and this turns
    /// false.
    /// </summary>
    public bool PreviousButtonEnabled => ByCategory || Combined || Separately;
    
    /// <summary>
    /// Combined is the starting choice, so a new instance reports PreviousButtonEnabled as true.
    /// </summary>
    private bool _combined = true;
    private bool _byCategory;
    private bool _separately;
    
    public void Refresh()
    {
        
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    public bool ByCategory
    {
        get => _byCategory;
        set
        {
            _byCategory = value;
            // The other setters receive false, so they clear nothing further and the chain stops
            // after one level.
            if (_byCategory) {
                Separately = false;
                Combined = false;
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ByCategory)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PreviousButtonEnabled)));
        }
    }
    
    public bool Combined
    {
        get => _combined;
        set
        {
            _combined = value;
            if (_combined)
            {
                Separately = false;
                ByCategory = false;
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(CombinedSettingsName));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PreviousButtonEnabled)));
        }
    }

    public bool Separately
    {
        get => _separately;
        set
        {
            _separately = value;
            if (_separately)
            {
                ByCategory = false;
                Combined = false;
            }
        
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Separately)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PreviousButtonEnabled)));
        }
    }
}
