namespace SyvoVex.Models.AdvRetrieve;

public enum AdvRetrieveRetrievalOption
{
    Existing,
    New,
    Model
}
