/*
 * Keeps a list of rows, each pairing a Revit category with one of its text parameters or the All
 * parameters choice, and filters each row's drop-down choices by the typed text. Rows are found by
 * their Index rather than their position, so every public method takes the index the view passes
 * in. Picking a category loads that category's string parameters through the document service. The
 * commands add, remove and clear rows, and Apply and Clear All call back into the owner, which
 * then reads GetCategoryParameterPairs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Autodesk.Revit.DB;
using SyvoVex.Models;
using SyvoVex.Services;
using SyvoVex.Services.Classes.Extensions;
using SyvoVex.Services.Common;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.Models.OtherTools
{
    /// <summary>
    /// Rows of category and parameter pickers (a category, then one of its text parameters or all of them);
    /// Apply and Clear All tell the owner.
    /// </summary>
    public class CategoryParameterControlViewModel : INotifyPropertyChanged
    {
        public const string AllParametersText = "All parameters";

        private readonly List<Category> _categories;
        private readonly List<CategoryViewModel> _categoryViewModels;
        private readonly RevitDocService _docService;
        private string _applyButtonTooltipText;

        public event PropertyChangedEventHandler PropertyChanged;

        public CategoryParameterControlViewModel(List<Category> categories, RevitDocService docService, Action categoriesApplied, Action appliedRemoved)
        {
            _categories = categories;
            // Categories are turned once into id and name pairs, sorted alphanumerically by name;
            // _categories is kept so a picked id can be mapped back to the Revit category in
            // CategorySelected.
            _categoryViewModels = categories.Select(c => new CategoryViewModel { Id = RevitApiHelper.GetIntValue(c.Id), Name = c.Name }).OrderByAlphaNumeric(c => c.Name).ToList();
            _docService = docService;
            AddCommand = new Command(_ => AddItem());
            // The command parameter is the row's Index, converted to int; a value matching no row
            // passes null to Remove, which then removes nothing.
            RemoveCommand = new Command(o => CategoryParameterItems.Remove(CategoryParameterItems.FirstOrDefault(c => c.Index == Convert.ToInt32(o))));
            // Apply is enabled only while the pairs built from the current rows pass
            // CategoryParameterPairsHasValue.
            ApplyCommand = new Command(_ => categoriesApplied(), _ => GetCategoryParameterPairs().CategoryParameterPairsHasValue());
            ClearAllCommand = new Command(_ =>
            {
                CategoryParameterItems.Clear();
                // A fresh empty row is added after clearing, as the constructor does below, so the
                // control always has one row to fill.
                AddItem();
                appliedRemoved();
            });
            AddItem();
        }

        public ObservableCollection<CategoryParameterModel> CategoryParameterItems { get; } = new ObservableCollection<CategoryParameterModel>();

        public ICommand AddCommand { get; }
        public ICommand RemoveCommand { get; }
        public ICommand ApplyCommand { get; }
        public ICommand ClearAllCommand { get; }

        public string ApplyButtonTooltipText
        {
            get => _applyButtonTooltipText;
            set { _applyButtonTooltipText = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ApplyButtonTooltipText))); }
        }

        public void AddItem()
        {
            // The new index is one past the highest existing index, or 0 when there are no rows:
            // with rows 0 and 2 left after a removal, the next row gets 3.
            var item = new CategoryParameterModel { Index = CategoryParameterItems.Select(c => c.Index + 1).DefaultIfEmpty(0).Max() };
            CategoryParameterItems.Add(item);
            UpdateCategoriesList(item.Index, string.Empty);
        }

        /// <summary>A category was picked in a row: its text parameters become the row's choices.</summary>
        public void CategorySelected(int index)
        {
            var item = CategoryParameterItems.First(c => c.Index == index);
            // First throws if the row's picked id matches no category given to the constructor.
            var category = _categories.First(c => RevitApiHelper.GetIntValue(c.Id) == item.SelectedCategory.Id);
            // The All parameters text is put ahead of the sorted parameter names and becomes the
            // row's default choice.
            item.AllParameters = new[] { AllParametersText }.Concat(_docService.GetStringParametersForCategory(category).OrderByAlphaNumeric(p => p)).ToList();
            item.SelectedParameter = AllParametersText;
            item.SelectedParameterText = AllParametersText;
        }

        /// <summary>The row's categories: those whose name holds the text, less those picked in other rows.</summary>
        public void UpdateCategoriesList(int index, string text)
        {
            var item = CategoryParameterItems.First(c => c.Index == index);
            // Categories picked in other rows are left out, so the list offered to this row never
            // repeats another row's choice; matching is a case-insensitive substring test, so
            // "door" keeps "Doors", and a null or empty text keeps every remaining name.
            var taken = CategoryParameterItems.Where(c => c != item && c.SelectedCategory != null).Select(c => c.SelectedCategory.Id).ToList();
            item.Categories = _categoryViewModels
                .Where(c => !taken.Contains(c.Id) && c.Name.IndexOf(text ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0)
                .ToList();
        }

        /// <summary>The row's parameters: those whose name holds the text.</summary>
        public void UpdateParametersList(int index, string text)
        {
            var item = CategoryParameterItems.First(c => c.Index == index);
            // The filter runs over AllParameters, which CategorySelected fills, so the All
            // parameters entry stays only when its text contains the typed text.
            item.Parameters = item.AllParameters.Where(p => p.IndexOf(text ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        public List<CategoryParameterPair> GetCategoryParameterPairs()
        {
            // Rows with no category picked are skipped; the parameter in a pair may be the All
            // parameters text.
            return CategoryParameterItems
                .Where(c => c.SelectedCategory != null)
                .Select(c => new CategoryParameterPair { SelectedCategory = c.SelectedCategory, SelectedParameter = c.SelectedParameter })
                .ToList();
        }
    }
}
