namespace SyvoVex.Models.AdvRetrieve;

public enum AdvRetrieveRetrievalOption
{
    Existing,
    New,
    Model,
    // The name AdvRetrieveConfig gives the default option.
    NewDoorSchedule = New
}
