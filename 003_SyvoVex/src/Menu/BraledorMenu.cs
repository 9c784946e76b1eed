using System;
using ZenvatroPlugin.Application.API.Abstract.Services;

namespace SyvoVex.Menu;

internal class BraledorMenu
{
    private static readonly string dataPanelName = "Data";
    private static readonly string generalPanelName = "General";
    private static readonly string braledorPanelName = "Braledor";
    private static readonly string pluginTabName = "Braledor";
    private static readonly string qualityPanelName = "QA/QC Tools";
    private static readonly string resourcesPanelName = "Links";
    private static readonly string schedulePanelName = "Schedule Tools";
    private readonly IConfigurationManager _configurationManager;

    /// <summary>
    /// Gets or sets the builder for constructing the Braledor menus and buttons.
    /// </summary>
    public IBraledorMenuBuilder Builder { get; set; }

    /// <summary>
    /// Gets a value indicating whether someone is currently signed into the plugin
    /// </summary>
    private bool IsSignedIn { get; }

    public BraledorMenu(IBraledorMenuBuilder builder, IConfigurationManager configurationManager,
        bool isSignedIn)
    {
        Builder = builder ?? throw new ArgumentNullException(nameof(builder));
        _configurationManager = configurationManager ?? throw new ArgumentNullException(nameof(configurationManager));
        IsSignedIn = isSignedIn;
    }

    /// <summary>
    /// Build the 'Data' panel, with all buttons and separators.
    /// </summary>
    public void BuildDataTools()
    {
        Builder.CreatePanel(pluginTabName, dataPanelName).AddSendButtton(IsSignedIn).AddRetrieveButton(IsSignedIn)
            .Build();
    }

    /// <summary>
    /// Build the 'General' panel, with all buttons and separators.
    /// </summary>
    public void BuildGeneralTools()
    {
        Builder.CreatePanel(pluginTabName, generalPanelName).AddAccountButton(IsSignedIn).AddSettingsButton()
            .AddHelpButton().Build();
    }

    /// <summary>
    /// Build the 'Links' panel, with all buttons and separators.
    /// </summary>
    public void BuildLinksToResources()
    {
        Builder.CreatePanel(pluginTabName, resourcesPanelName).AddSyderoButton().AddIDigButton().Build();
    }

    /// <summary>
    /// Build the 'Braledor' panel, with all buttons and separators.
    /// </summary>
    public void BuildBraledorTools()
    {
        Builder.CreatePanel(pluginTabName, braledorPanelName).AddWebButton()
            .AddCreateButton(IsSignedIn).Build();
    }

    /// <summary>
    /// Build the 'QA/QC Tools' panel, with all buttons and separators.
    /// </summary>
    public void BuildQualityTools()
    {
        Builder.CreatePanel(pluginTabName, qualityPanelName);

        // Check if RDR is enabled in the configuration
        bool enableRDR = string.Equals(_configurationManager.GetSetting("EnableRDR"), "TRUE",
            StringComparison.OrdinalIgnoreCase);

        // Conditionally add the RDR Button if RDR is enabled
        if (enableRDR)
        {
            Builder.AddRDRButton();
        }

        Builder.AddSpellCheckButton().AddFindAndReplaceButton().Build();
    }

    /// <summary>
    /// Build the 'Schedule Tools' panel, with all buttons and separators.
    /// </summary>
    public void BuildScheduleTools()
    {
        Builder.CreatePanel(pluginTabName, schedulePanelName).AddScheduleEditorButton()
            .AddExportScheduleButton().Build();
    }
}
