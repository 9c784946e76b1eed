/*
 * Five values with no explicit numbers, so they run from 0 to 4.
 */
namespace SyvoVex.Models.AdvRetrieve;

public enum AdvRetrieveRvtParameter
{
    HardwareSet,
    HardwareSetRemarks,
    HardwareSetOperationalDescription,
    Products,
    Electrified
}
