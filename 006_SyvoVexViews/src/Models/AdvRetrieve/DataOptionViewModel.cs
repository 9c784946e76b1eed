/*
 * Each data option is a checkable entry that reports changes to its IsChecked and IsEnabled
 * states, so a view can refresh its checkbox and its disabled-state tooltip.
 */
using System.ComponentModel;

namespace SyvoVex.Views.Models.AdvRetrieve
{
	public class DataOptionViewModel : INotifyPropertyChanged
	{
		// Data Option Properties
		public string Name { get; set; }
		/// <summary>
		/// Default to empty rather than null so the whitespace test in TooltipOnDisabled starts out
		/// false.
		/// </summary>
		public string DescriptionText { get; set; } = string.Empty;
		public string TooltipOnDisabledText { get; set; } = string.Empty;
		
		// Backing variables
		private bool _isChecked = false;
		private bool _isEnabled = false;

		public bool IsChecked
		{
			get { return _isChecked; }
			set 
			{ 
				_isChecked = value;
				// Raised on every assignment, even when the value does not change.
				this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsChecked"));
			}
		}

		public bool IsEnabled
		{
			get { return _isEnabled; }
			set 
			{ 
				_isEnabled = value;
				this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnabled"));
				// TooltipOnDisabled is computed from _isEnabled and has no setter of its own, so
				// its change has to be announced here.
				this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TooltipOnDisabled"));
			}
		}

		/// <summary>
		/// True only for a disabled option that has non-blank tooltip text. With text "N/A" it is
		/// true while disabled and false once IsEnabled is set to true.
		/// </summary>
		public bool TooltipOnDisabled => !string.IsNullOrWhiteSpace(TooltipOnDisabledText) && !_isEnabled;

		public event PropertyChangedEventHandler PropertyChanged;

		
	}
}
