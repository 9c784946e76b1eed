/*
 * A view model for the View More window that offers one command, which closes the Window passed to
 * it as the command parameter by casting that parameter directly to Window.
 */
using SyvoVex.Views.Models.Common;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace SyvoVex.Views.Models.Import
{
	/// <summary>
	/// The view model for the View More Window.
	/// </summary>
	internal class SelectParameterViewMoreWindowViewModel
	{
		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		public SelectParameterViewMoreWindowViewModel()
		{
			CloseCommand = new Command (new Action<object>((o) => ((Window)o).Close()), null);
        }

        #region Commands

		public ICommand CloseCommand { get; }
		
		#endregion
    }
}
