/*
 * Fluent builder for the Braledor ribbon menu: every method returns IBraledorMenuBuilder, so calls
 * can be chained. CreatePanel takes the tab and panel names, each Add method adds one button, and
 * Build also returns the builder.
 */
namespace SyvoVex.Menu
{
    internal interface IBraledorMenuBuilder
    {
        IBraledorMenuBuilder Build();

        IBraledorMenuBuilder CreatePanel(string tabName, string panelName);

        /// <summary>
        /// The sign-in flag is passed only to the account, create, retrieve and send buttons.
        /// </summary>
        IBraledorMenuBuilder AddAccountButton(bool isSignedIn);

        IBraledorMenuBuilder AddSyderoButton();

        IBraledorMenuBuilder AddCreateButton(bool isSignedIn);

        IBraledorMenuBuilder AddExportScheduleButton();

        IBraledorMenuBuilder AddFindAndReplaceButton();

        IBraledorMenuBuilder AddHelpButton();

        IBraledorMenuBuilder AddIDigButton();

        IBraledorMenuBuilder AddRDRButton();

        IBraledorMenuBuilder AddRetrieveButton(bool isSignedIn);

        IBraledorMenuBuilder AddScheduleEditorButton();

        IBraledorMenuBuilder AddSendButtton(bool isSignedIn);

        IBraledorMenuBuilder AddSettingsButton();

        IBraledorMenuBuilder AddSpellCheckButton();

        IBraledorMenuBuilder AddWebButton();
    }
}
