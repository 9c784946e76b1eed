/*
 * Tree nodes group a named list of data options under an expandable heading, and report only
 * changes to their expansion state.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace SyvoVex.Views.Models.AdvRetrieve
{
	public class DataOptionsTreeViewNode : INotifyPropertyChanged
	{
		// Holds the underlying data
		public List<DataOptionViewModel> DataOptionsViewModels { get; set; }

		// Node properties
		public string Name { get; set; }
		public string TooltipOnDisabledText { get; set; } = string.Empty;
		/// <summary>
		/// Unlike the option-level property, this ignores any enabled state and is true whenever
		/// the text is non-blank.
		/// </summary>
		public bool TooltipOnDisabled => !string.IsNullOrWhiteSpace(TooltipOnDisabledText);

		private bool _isExpanded = false;
		public bool IsExpanded
		{
			get { return _isExpanded; }
			set
			{
				_isExpanded = value;
				this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsExpanded"));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
