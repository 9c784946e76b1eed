namespace SyvoVex.Views.Models.Import
{
    /// <summary>
    /// Whether a model in the report is the active model or a linked one.
    /// </summary>
    public enum ModelType
    {
        ActiveModel,
        LinkedModel
    }
}
