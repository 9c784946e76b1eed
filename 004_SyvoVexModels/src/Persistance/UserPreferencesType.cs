/*
 * None is zero; None and AdvancedRetrieve have no schema id.
 */
namespace SyvoVex.Models.Persistance;

public enum UserPreferencesType
{
    None,
    Send,
    Retrieve,
    AdvancedRetrieve
}
