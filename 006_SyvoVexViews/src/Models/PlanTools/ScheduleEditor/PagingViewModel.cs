/*
 * Binds the schedule editor's paging to a WPF view through a page-size choice, a page-number
 * choice, and back and forward commands. Each of these moves the shared Paging model, then
 * refreshes the item-range and page-count labels and raises PropertyChanged. The model's
 * CanUncheck is false for the length of each move. Init must run first to set the default page
 * size of 20, and pages are built only through the setters and commands.
 */
using SyvoVex.Views.Models.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace SyvoVex.Views.Models.PlanTools.ScheduleEditor
{
    public class PagingViewModel : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Page size read by PageNumberDisplay, kept equal to NumberOfRecordsSelectedItem by that
        /// property's setter and by Init.
        /// </summary>
        private int _numberOfRowsPerPage;
        private string _pageInfoContent;
        private string _selectedPageInfoContent;
        private int _numberOfRecordsSelectedItem;
        private static readonly int[] RecordsToShow = { 5, 10, 20, 30, 50, 100, 200 };

        #endregion Fields

        #region Constructors

        public PagingViewModel(Paging paging, GenericProcessingViewModel currentProgress)
        {
            PagingModel = paging;
            CurrentProgress = currentProgress;
        }

        #endregion Constructors

        #region Properties

        public List<int> NumberOfRecordsItems { get; set; }

        public GenericProcessingViewModel CurrentProgress { get; set; }

        public List<int> PageNumbers { get; set; }

        public Paging PagingModel { get; private set; }

        public IList<ZenvatroRvtScheduleEditorRow> RowsList => PagingModel.RowsList;

        #endregion Properties

        #region IPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Changing the page size returns to the first page, and the table built by First reaches
        /// listeners only through FirstOpened. PageNumbers must be recomputed before
        /// SelectedPageNumberDisplay runs, because that method reads its Count.
        /// </summary>
        public int NumberOfRecordsSelectedItem
        {
            get { return _numberOfRecordsSelectedItem; }
            set
            {
                _numberOfRecordsSelectedItem = value;
                _numberOfRowsPerPage = value;
                PagingModel.CanUncheck = false;
                PagingModel.First(RowsList, NumberOfRecordsSelectedItem);
                PageInfoContent = PageNumberDisplay(); 
                PageNumbers = GetPageNumbers(RowsList.Count, NumberOfRecordsSelectedItem);
                SelectedPageInfoContent = SelectedPageNumberDisplay();
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, 
                        new PropertyChangedEventArgs(nameof(PageNumbers)));
                    PropertyChanged(this, 
                        new PropertyChangedEventArgs(nameof(NumberOfRecordsSelectedItem)));
                }
                PagingModel.CanUncheck = true;
            }
        }

        public string PageInfoContent
        {
            get => _pageInfoContent;
            set
            {
                _pageInfoContent = value;
                if (PropertyChanged != null)
                    PropertyChanged(this,
                        new PropertyChangedEventArgs(nameof(PageInfoContent)));
            }
        }

        public string SelectedPageInfoContent
        {
            get => _selectedPageInfoContent;
            set
            {
                _selectedPageInfoContent = value;
                if (PropertyChanged != null)
                    PropertyChanged(this,
                        new PropertyChangedEventArgs(nameof(SelectedPageInfoContent)));
            }
        }

        /// <summary>
        /// One-based view of PageIndex. Setting it rebuilds the page through SetRecordsPerPage,
        /// which clamps the index. With 45 rows and 20 per page, choosing page 5 gives index 4,
        /// which is clamped to 2, so page 3 is shown and its table is raised through
        /// RecordsPerPageChanged.
        /// </summary>
        public int CurrentPageNumberSelectedItem
        {
            get => PagingModel.PageIndex + 1;
            set
            {
                PagingModel.CanUncheck = false;
                PagingModel.PageIndex = value - 1;
                PagingModel.CurrentProgress = CurrentProgress;
                PagingModel.SetRecordsPerPage(NumberOfRecordsSelectedItem);
                PageInfoContent = PageNumberDisplay(); 
                SelectedPageInfoContent = SelectedPageNumberDisplay();
                if (PropertyChanged != null)
                    PropertyChanged(this,
                        new PropertyChangedEventArgs(nameof(CurrentPageNumberSelectedItem)));
                PagingModel.CanUncheck = true;
            }
        }

        /// <summary>
        /// A new Command is created on each read. It steps back one page and refreshes both labels.
        /// </summary>
        public ICommand BackwardsCommand =>
            new Command(o =>
            {
                PagingModel.CanUncheck = false;
                PagingModel.Previous(PagingModel.RowsList, NumberOfRecordsSelectedItem);
                PageInfoContent = PageNumberDisplay();
                SelectedPageInfoContent = SelectedPageNumberDisplay();
                if (PropertyChanged != null)
                    PropertyChanged(this,
                        new PropertyChangedEventArgs(nameof(CurrentPageNumberSelectedItem)));
                PagingModel.CanUncheck = true;
            });

        /// <summary>
        /// Forward counterpart of BackwardsCommand; Next stops at the last page.
        /// </summary>
        public ICommand ForwardCommand =>
            new Command(o =>
            {
                PagingModel.CanUncheck = false;
                PagingModel.Next(PagingModel.RowsList, NumberOfRecordsSelectedItem);
                PageInfoContent = PageNumberDisplay();
                SelectedPageInfoContent = SelectedPageNumberDisplay();
                if (PropertyChanged != null)
                    PropertyChanged(this,
                        new PropertyChangedEventArgs(nameof(CurrentPageNumberSelectedItem)));
                PagingModel.CanUncheck = true;
            });

        #endregion IPropertyChanged Members

        #region Methods

        public void Refresh()
        {
            if (PropertyChanged != null)
                PropertyChanged(this,
                    new PropertyChangedEventArgs(nameof(PageNumbers)));
        }

        /// <summary>
        /// Sets the defaults directly rather than through the NumberOfRecordsSelectedItem setter,
        /// so no page is built and no event is raised here.
        /// </summary>
        public void Init()
        {
            PagingModel.PageIndex = 0;
            _numberOfRecordsSelectedItem = RecordsToShow[2];
            _numberOfRowsPerPage = RecordsToShow[2];
            NumberOfRecordsItems = RecordsToShow.ToList();
            _numberOfRowsPerPage = NumberOfRecordsSelectedItem;
        }

        /// <summary>
        /// Builds the range label from _numberOfRowsPerPage and PageIndex, with the end capped at
        /// the row count. With 45 rows, 20 per page and index 2, the start is 2 * 20 + 1 = 41 and
        /// the end is min(60, 45) = 45, giving "|  41 - 45 OF 45 ITEMS". An empty list gives "|  1
        /// - 0 OF 0 ITEMS".
        /// </summary>
        public string PageNumberDisplay()
        {
            //To dispaly range of rows i.e. 1-5 of 10 along with item count.
            var outputCount = _numberOfRowsPerPage * (PagingModel.PageIndex + 1);
            if (outputCount > RowsList.Count) outputCount = RowsList.Count;
            return "|  " + (_numberOfRowsPerPage * PagingModel.PageIndex + 1) +
                   " - " + outputCount + " OF " + RowsList.Count + " ITEMS";
        }

        /// <summary>
        /// Stays empty until the page-size setter has computed PageNumbers.
        /// </summary>
        public string SelectedPageNumberDisplay()
        {
            if (PageNumbers == null)
            {
                return string.Empty;
            }
            return $"{CurrentPageNumberSelectedItem} OF {PageNumbers.Count} PAGES";
        }

        /// <summary>
        /// Counts the whole pages, then adds one for a remainder or when there are none. With 45
        /// rows at 20 per page, 2 plus 1 gives [1, 2, 3]; 0 rows gives [1], so the list is never
        /// empty. A RecordsPerPage of zero throws.
        /// </summary>
        public List<int> GetPageNumbers(int ListToPageCount, int RecordsPerPage)
        {
            var pageNumbers = new List<int>();
            var numPages = ListToPageCount / RecordsPerPage;
            if (ListToPageCount % RecordsPerPage != 0 || numPages == 0)
                numPages++;
            for (int i = 1; i <= numPages; i++)
                pageNumbers.Add(i);
            return pageNumbers;
        }

        #endregion Methods
    }
}
