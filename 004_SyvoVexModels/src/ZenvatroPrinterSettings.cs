/*
 * The print settings the add-in keeps in the model as JSON (PersistanceService Load/Save).
 */
namespace SyvoVex.Models
{
    public class ZenvatroPrinterSettings
    {
    }
}
