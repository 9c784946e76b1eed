using System.Windows;
using System.Windows.Input;
using SyvoVex.Services;
using SyvoVex.Services.Abstract;
using SyvoVex.Views.Models.Common;

namespace SyvoVex.Views.Models.ErrorReport
{
    /// <summary>
    /// The error report: the user describes the problem and the log of this session goes with it as a support ticket.
    /// </summary>
    public class ErrorReportViewModel
    {
        private readonly IBraledorService _braledorService;

        public ErrorReportViewModel(IBraledorService braledorService)
        {
            _braledorService = braledorService;
        }

        public string Description { get; set; }

        public string Email { get; set; }

        public bool? IsSent { get; private set; }

        public ICommand SendCommand => new Command(window =>
        {
            IsSent = _braledorService.CreateSupportTicket(LoggerService.GetLog(), Description, Email);
            (window as Window)?.Close();
        });

        public ICommand CancelCommand => new Command(window => (window as Window)?.Close());
    }
}
