namespace SyvoVex.Menu
{
    internal interface IBraledorMenuBuilder
    {
        BraledorRibbonPanelBuilder CreatePanel(string tabName, string panelName);

        BraledorRibbonPanelBuilder AddAccountButton(bool isSignedIn);

        BraledorRibbonPanelBuilder AddSyderoButton();

        BraledorRibbonPanelBuilder AddCreateButton(bool isSignedIn);

        BraledorRibbonPanelBuilder AddExportScheduleButton();

        BraledorRibbonPanelBuilder AddFindAndReplaceButton();

        BraledorRibbonPanelBuilder AddHelpButton();

        BraledorRibbonPanelBuilder AddIDigButton();

        BraledorRibbonPanelBuilder AddRDRButton();

        BraledorRibbonPanelBuilder AddRetrieveButton(bool isSignedIn);

        BraledorRibbonPanelBuilder AddScheduleEditorButton();

        BraledorRibbonPanelBuilder AddSendButtton(bool isSignedIn);

        BraledorRibbonPanelBuilder AddSettingsButton();

        BraledorRibbonPanelBuilder AddSpellCheckButton();

        BraledorRibbonPanelBuilder AddWebButton();
    }
}
