/*
 * Builds the add-in's Revit ribbon through a chain of calls that each return the same builder. The
 * caller resets state with Build, opens a tab panel with CreatePanel, then calls the Add methods,
 * which add buttons in call order. Each Add method fills a PushButtonData, PulldownButtonData or
 * SplitButtonData with a command type, icons, a tooltip and sometimes an availability class and
 * contextual help. It then hands the data to a private helper that checks a panel exists and adds
 * the item to it. The light or dark icon set is picked once, in the constructor, and every later
 * Add call uses that same choice.
 */
using Autodesk.Revit.UI;
using SyvoVex.Commands;
using SyvoVex.Commands.Availability;
using SyvoVex.Commands.Web;
using SyvoVex.Services;
using System;
using System.Linq;
using static SyvoVex.Properties.Resources;
using AppData = SyvoVex.Properties.Resources;

namespace SyvoVex.Menu;

internal class BraledorRibbonPanelBuilder : IBraledorMenuBuilder
{
    /// <summary>
    /// Host application handle; it is the only way the builder can create ribbon panels, so the
    /// constructor refuses null.
    /// </summary>
    private readonly UIControlledApplication _application;
    /// <summary>
    /// Full path of this builder's own assembly; every button names it so Revit loads command
    /// classes from here.
    /// </summary>
    private readonly string _defaultAssemblyName;
    /// <summary>
    /// Panel that receives every added item; it stays null until CreatePanel runs, and the helpers
    /// throw while it is null.
    /// </summary>
    private RibbonPanel _currentPanel;

    /// <summary>
    /// Tab and panel names of the current panel, written by CreatePanel and cleared by Build.
    /// </summary>
    private string _tabName;
    private string _panelName;

    /// <summary>
    /// Fixed at construction, so a theme change while Revit is running is not reflected in the
    /// icons chosen later.
    /// </summary>
    private bool _isDarkMode;
    /// <summary>
    /// Contextual help page shared by the premium tools (Find &amp; Replace, Schedule Editor, Spell
    /// Check); the F1 help on those buttons opens it.
    /// </summary>
    const string HelpPath = "https://support.vendor.example/articles/premium-features";
    const string RDRHelpPath = "https://support.vendor.example/articles/room-to-door-renumbering";

    /// <summary>
    /// Needs the UIControlledApplication Revit passes at startup, which is the object that allows
    /// ribbon panels to be created.
    /// </summary>
    public BraledorRibbonPanelBuilder(UIControlledApplication application)
    {
        // Fails here with ArgumentNullException so a null host shows up at once, not later inside
        // CreatePanel.
        _application = application ?? throw new ArgumentNullException(nameof(application));
        // Assembly.Location gives the file path Revit needs in PushButtonData to find the command
        // classes named by FullName.
        _defaultAssemblyName = typeof(BraledorRibbonPanelBuilder).Assembly.Location;
        // VersionNumber is a year string, for example "2024" becomes 2024; int.Parse throws if the
        // string is not numeric.
        int revitVersion = int.Parse(_application.ControlledApplication.VersionNumber);
        // Dark theme is treated as possible only from 2024 on.
        bool isDarkThemeSupported = revitVersion >= 2024;
        // The && short-circuits, so on older versions UIThemeManager is never read. Example:
        // version 2023 gives false and light icons; version 2025 with the Dark theme gives true.
        bool isDarkThemeEnabled = isDarkThemeSupported && UIThemeManager.CurrentTheme == UITheme.Dark;
        _isDarkMode = isDarkThemeEnabled;
    }

    /// <summary>
    /// Clears the panel and names so that any Add call made before CreatePanel throws
    /// InvalidOperationException, not adding to a stale panel.
    /// </summary>
    public IBraledorMenuBuilder Build()
    {
        _tabName = string.Empty;
        _panelName = string.Empty;
        _currentPanel = null;
        return this;
    }

    /// <summary>
    /// Must run before any Add method; each later button goes into the panel created here until
    /// CreatePanel is called again.
    /// </summary>
    public IBraledorMenuBuilder CreatePanel(string tabName, string panelName)
    {
        _tabName = tabName;
        _panelName = panelName;
        // The Revit API creates the panel on the named tab.
        _currentPanel = _application.CreateRibbonPanel(_tabName, _panelName);
        return this;
    }

    #region Ribbon Button methods

    /// <summary>
    /// Plain link button with no availability class.
    /// </summary>
    public IBraledorMenuBuilder AddSyderoButton()
    {
        //sydero button
        var cmd = new PushButtonData("syderoButtonCommandButton", "Sydero",
                                            _defaultAssemblyName,
                                            typeof(UsefulLink.SyderoCommand).FullName);
        // Each Image/LargeImage pair picks the 16 and 32 pixel icons from the same theme set,
        // following _isDarkMode.
        cmd.Image = _isDarkMode ? ImageService.IconToImageSource(sydero_dark_16) : ImageService.IconToImageSource(sydero_16);
        cmd.LargeImage = _isDarkMode ? ImageService.IconToImageSource(sydero_dark_32) : ImageService.IconToImageSource(sydero_32);
        cmd.ToolTip = "Go to Sydero web page.";

        AddRibbonItemToCurrentPanel(cmd, "Sydero");
        return this;
    }
    /// <summary>
    /// Both branches make the same AccountCommand button under the same name; only the icon set
    /// changes, so the icon shows whether the user is signed in.
    /// </summary>
    public IBraledorMenuBuilder AddAccountButton(bool isSignedIn)
    {
        // Signed in uses the user icons; signed out uses the logout icons.
        if (isSignedIn)
        {
            var cmd = new PushButtonData("Account", "Account",
                                            _defaultAssemblyName,
                                            typeof(AccountCommand).FullName);
            cmd.Image = _isDarkMode ? ImageService.IconToImageSource(user_dark_16) : ImageService.IconToImageSource(user);
            cmd.LargeImage = _isDarkMode ? ImageService.IconToImageSource(user_dark_32) : ImageService.IconToImageSource(user_32);
            cmd.ToolTip = "View account information.";

            AddRibbonItemToCurrentPanel(cmd, "Braledor Account");
        }
        else
        {
            var cmd = new PushButtonData("Account", "Account",
                                            _defaultAssemblyName,
                                            typeof(AccountCommand).FullName);
            cmd.Image = _isDarkMode ? ImageService.IconToImageSource(user_logout_dark_16) : ImageService.IconToImageSource(user_logout_16);
            cmd.LargeImage = _isDarkMode ? ImageService.IconToImageSource(user_logout_dark_32) : ImageService.IconToImageSource(user_logout_32);
            cmd.ToolTip = "View account information.";

            AddRibbonItemToCurrentPanel(cmd, "Braledor Account");
        }
        return this;
    }

    /// <summary>
    /// Adds the new-project button; the isSignedIn argument is not read in its body.
    /// </summary>
    public IBraledorMenuBuilder AddCreateButton(bool isSignedIn)
    {
        // Environment.NewLine breaks the label into two lines, "New" over "Project", on the large
        // button.
        var cmd = new PushButtonData("Create", "New" + Environment.NewLine + "Project",
                                    _defaultAssemblyName,
                                    typeof(CreateProjectCommand).FullName);

        // Revit creates this availability class to decide when the button is enabled, in place of
        // the default rule.
        cmd.AvailabilityClassName = typeof(CreateProjectAvailability).FullName;
        cmd.Image = _isDarkMode ? ImageService.IconToImageSource(create_dark_16) : ImageService.IconToImageSource(create_16);
        cmd.LargeImage = _isDarkMode ? ImageService.IconToImageSource(create_dark_32) : ImageService.IconToImageSource(create_32);

        cmd.ToolTip = "Create a new Braledor project.";

        AddRibbonItemToCurrentPanel(cmd, "New Project");
        return this;
    }

    /// <summary>
    /// Export button with no availability class.
    /// </summary>
    public IBraledorMenuBuilder AddExportScheduleButton()
    {
        //export button
        var cmd = new PushButtonData("ExportScheduleCommandButton", "Export",
                                            _defaultAssemblyName,
                                            typeof(ExportScheduleCommand).FullName);
        cmd.Image = _isDarkMode ? ImageService.IconToImageSource(share_dark_16) : ImageService.IconToImageSource(share_16);
        cmd.LargeImage = _isDarkMode ? ImageService.IconToImageSource(share_dark_32) : ImageService.IconToImageSource(share_32);
        // The \n breaks the tooltip text onto a second line.
        cmd.ToolTip = "Allows to export multiple Revit schedules\nsimultaneously to spreadsheet format.";

        AddRibbonItemToCurrentPanel(cmd, "Export to Spreadsheet");
        return this;
    }

    /// <summary>
    /// Premium tool: gated by PremiumToolsAvailability and linked to the shared premium help page.
    /// </summary>
    public IBraledorMenuBuilder AddFindAndReplaceButton()
    {
        //find and replace button
        var cmd = new PushButtonData("FindAndReplaceCommand", "Find &" + Environment.NewLine + "Replace",
                                            _defaultAssemblyName,
                                            typeof(FindAndReplaceCommand).FullName);
        // Revit asks this class whether the button is enabled; the same class also gates Spell
        // Check, Advanced Retrieve and Static Schedule.
        cmd.AvailabilityClassName = typeof(PremiumToolsAvailability).FullName;
        cmd.Image = _isDarkMode ? ImageService.IconToImageSource(findandreplace_dark_16) : ImageService.IconToImageSource(findandreplace_16);
        cmd.LargeImage = _isDarkMode ? ImageService.IconToImageSource(findandreplace_dark_32) : ImageService.IconToImageSource(findandreplace_32);
        cmd.ToolTip = "Allows users to find and replace words\nused in system/project parameters.\n\nFind & Replace is an Braledor for Revit\npremium feature.";

        // ContextualHelpType.Url makes F1 over the button open HelpPath.
        cmd.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, HelpPath));

        AddRibbonItemToCurrentPanel(cmd, "Find & Replace");
        return this;
    }

    /// <summary>
    /// Builds a Help pulldown holding four child buttons; the pulldown runs no command itself.
    /// </summary>
    public IBraledorMenuBuilder AddHelpButton()
    {
        // The label has spaces on both sides of "Help".
        var dd = new PulldownButtonData("Help", "   Help   ");
        dd.Image = _isDarkMode ? ImageService.IconToImageSource(help_dark_16) : ImageService.IconToImageSource(help);
        dd.LargeImage = _isDarkMode ? ImageService.IconToImageSource(help_dark_32) : ImageService.IconToImageSource(help_32);
        dd.ToolTip = "Get help with Braledor.";

        // Each child is a full PushButtonData with its own command and icons, added under the
        // pulldown in argument order.
        var about = new PushButtonData("About", "About",
                                            _defaultAssemblyName,
                                            typeof(AboutCommand).FullName);
        about.Image = _isDarkMode ? ImageService.IconToImageSource(info_dark_16) : ImageService.IconToImageSource(info);
        about.LargeImage = _isDarkMode ? ImageService.IconToImageSource(info_dark_32) : ImageService.IconToImageSource(info_32);
        about.ToolTip = "About the Braledor for Revit Plugin.";

        var feedback = new PushButtonData("Feedback", "Feedback",
                                            _defaultAssemblyName,
                                            typeof(FeedbackCommand).FullName);
        feedback.Image = _isDarkMode ? ImageService.IconToImageSource(feedback_dark_16) : ImageService.IconToImageSource(AppData.feedback);
        feedback.LargeImage = _isDarkMode ? ImageService.IconToImageSource(feedback_dark_32) : ImageService.IconToImageSource(feedback_32);
        feedback.ToolTip = "Provide feedback to the Braledore team via a\nsurvey or email.";

        var support = new PushButtonData("Support", "Support",
                                            _defaultAssemblyName,
                                            typeof(HelpCommand).FullName);
        support.Image = _isDarkMode ? ImageService.IconToImageSource(support_dark_16) : ImageService.IconToImageSource(AppData.support);
        support.LargeImage = _isDarkMode ? ImageService.IconToImageSource(support_dark_32) : ImageService.IconToImageSource(support_32);
        support.ToolTip = "Request Assistance or visit the Resource\nCenter.";

        var videos = new PushButtonData("Videos", "Videos",
                                            _defaultAssemblyName,
                                            typeof(VideosCommand).FullName);
        videos.Image = _isDarkMode ? ImageService.IconToImageSource(videos_dark_16) : ImageService.IconToImageSource(AppData.videos);
        videos.LargeImage = _isDarkMode ? ImageService.IconToImageSource(videos_dark_32) : ImageService.IconToImageSource(videos_32);
        videos.ToolTip = "View links to helpful videos for Send,\nRetrieve, and RDR.";

        // Children appear in the order passed: About, Feedback, Support, Videos.
        AddDownItemToCurrentPanel(dd, about, feedback, support, videos);

        return this;
    }

    /// <summary>
    /// Link button with no availability class.
    /// </summary>
    public IBraledorMenuBuilder AddIDigButton()
    {
        //idig button
        var cmd = new PushButtonData("iDigCommandButton", "iDig",
                                            _defaultAssemblyName,
                                            typeof(UsefulLink.IDigCommand).FullName);

        cmd.Image = _isDarkMode ? ImageService.IconToImageSource(idig_dark_16) : ImageService.IconToImageSource(idig);
        cmd.LargeImage = _isDarkMode ? ImageService.IconToImageSource(idig_dark_32) : ImageService.IconToImageSource(idig_32);
        cmd.ToolTip = "Go to iDigHardware web page.";

        AddRibbonItemToCurrentPanel(cmd, "iDig");
        return this;
    }

    /// <summary>
    /// Gated by PlanToolsAvailability and linked to its own help page, not the shared premium one.
    /// </summary>
    public IBraledorMenuBuilder AddRDRButton()
    {
        //rdr button
        var cmd = new PushButtonData("RenumberDoorsCommandButton", "RDR",
                                            _defaultAssemblyName,
                                            typeof(Commands.RenumberDoorsCommand).FullName);
        // The availability class decides when RDR is enabled; the tooltip says it works only in
        // plan views.
        cmd.AvailabilityClassName = typeof(PlanToolsAvailability).FullName;
        cmd.Image = _isDarkMode ? ImageService.IconToImageSource(floor_plan_dark_16) : ImageService.IconToImageSource(floor_plan);
        cmd.LargeImage = _isDarkMode ? ImageService.IconToImageSource(floor_plan_dark_32) : ImageService.IconToImageSource(floor_plan_32);
        cmd.ToolTip = "Renumbers door numbers to align with\nroom numbers.\n\nRDR is only available in Plan View in order\nto provide appropriate context for editing.";

        // F1 opens RDRHelpPath rather than HelpPath.
        cmd.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, RDRHelpPath));

        AddRibbonItemToCurrentPanel(cmd, "Room Door Renumbering (RDR)");
        return this;
    }

    /// <summary>
    /// Builds a Retrieve split button with three children; the isSignedIn argument is not read
    /// here.
    /// </summary>
    public IBraledorMenuBuilder AddRetrieveButton(bool isSignedIn)
    {
        // The split button data carries the same icons and tooltip as its first child, the plain
        // Retrieve button.
        var splitButtonData = new SplitButtonData("Retrieve", "Retrieve");
        splitButtonData.Image = _isDarkMode ? ImageService.IconToImageSource(download_dark_16) : ImageService.IconToImageSource(download);
        splitButtonData.LargeImage = _isDarkMode ? ImageService.IconToImageSource(download_dark_32) : ImageService.IconToImageSource(download_32);
        splitButtonData.ToolTip = "Retrieve door data from Braledor.";

        var retrieve = new PushButtonData("RetrievePushButton", "Retrieve",
                                            _defaultAssemblyName,
                                            typeof(RetrieveCommand).FullName);
        // The plain Retrieve child uses DataToolsAvailability, as Send does, while the other two
        // children use the premium gate.
        retrieve.AvailabilityClassName = typeof(DataToolsAvailability).FullName;
        retrieve.Image = _isDarkMode ? ImageService.IconToImageSource(download_dark_16) : ImageService.IconToImageSource(download);
        retrieve.LargeImage = _isDarkMode ? ImageService.IconToImageSource(download_dark_32) : ImageService.IconToImageSource(download_32);
        retrieve.ToolTip = "Retrieve door data from Braledor.";

        var advRetrieve = new PushButtonData("Advanced Retrieve", "Advanced Retrieve",
                                    _defaultAssemblyName,
                                    typeof(AdvRetrieveCommand).FullName);
        // Advanced Retrieve and Static Schedule share the premium availability class.
        advRetrieve.AvailabilityClassName = typeof(PremiumToolsAvailability).FullName;
        advRetrieve.Image = _isDarkMode ? ImageService.IconToImageSource(tools_dark_16) : ImageService.IconToImageSource(tools);
        advRetrieve.LargeImage = _isDarkMode ? ImageService.IconToImageSource(tools_dark_32) : ImageService.IconToImageSource(tools_32);
        advRetrieve.ToolTip = "Retrieve specified door data from Braledor.";

        var staticSchedule = new PushButtonData("Static Schedule", "Static Schedule",
                                            _defaultAssemblyName,
                                            typeof(StaticScheduleCommand).FullName);
        staticSchedule.AvailabilityClassName = typeof(PremiumToolsAvailability).FullName;
        staticSchedule.Image = _isDarkMode ? ImageService.IconToImageSource(static_schedule_dark_16) : ImageService.IconToImageSource(static_schedule_16);
        staticSchedule.LargeImage = _isDarkMode ? ImageService.IconToImageSource(static_schedule_dark_32) : ImageService.IconToImageSource(static_schedule_32);
        staticSchedule.ToolTip = "Retrieve hardware set schedules for\nplacement on plans.";

        // Goes through AddDownItemToCurrentPanel; in the Revit API SplitButton derives from
        // PulldownButton, so the children are added by the pulldown branch and the split branch
        // then runs as well.
        AddDownItemToCurrentPanel(splitButtonData, retrieve, advRetrieve, staticSchedule);

        return this;
    }


    /// <summary>
    /// Premium editor button, gated by its own ScheduleEditorAvailability but linked to the shared
    /// premium help page.
    /// </summary>
    public IBraledorMenuBuilder AddScheduleEditorButton()
    {
        var scheduleEditor = new PushButtonData("ScheduleEditorCommandButton", "Editor",
                                            _defaultAssemblyName,
                                            typeof(Commands.ScheduleEditorCommand).FullName);

        // This uses its own availability class, not PremiumToolsAvailability.
        scheduleEditor.AvailabilityClassName = typeof(ScheduleEditorAvailability).FullName;
        scheduleEditor.Image = _isDarkMode ? ImageService.IconToImageSource(schedule_editor_dark_16) : ImageService.IconToImageSource(schedule_editor);
        scheduleEditor.LargeImage = _isDarkMode ? ImageService.IconToImageSource(schedule_editor_dark_32) : ImageService.IconToImageSource(schedule_editor_32);
        scheduleEditor.ToolTip = "The Schedule Editor allows for bulk edits of\nschedules and parameters from within the\nRevit environment.\n\nSchedule Editor is an Braledor for Revit\npremium feature.";
        scheduleEditor.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, HelpPath));

        AddRibbonItemToCurrentPanel(scheduleEditor, "Schedule Editor");
        return this;
    }

    /// <summary>
    /// Adds the Send button; the isSignedIn argument is not read.
    /// </summary>
    public IBraledorMenuBuilder AddSendButtton(bool isSignedIn)
    {
        //send button
        var sendButton = new PushButtonData("Send", "Send",
                                            _defaultAssemblyName,
                                            typeof(SendCommand).FullName);
        // Same availability class as the plain Retrieve child.
        sendButton.AvailabilityClassName = typeof(DataToolsAvailability).FullName;
        sendButton.Image = _isDarkMode ? ImageService.IconToImageSource(resend_dark_16) : ImageService.IconToImageSource(resend);
        sendButton.LargeImage = _isDarkMode ? ImageService.IconToImageSource(resend_dark_32) : ImageService.IconToImageSource(resend_32);
        sendButton.ToolTip = "Send door data and drawings to Braledor.";

        AddRibbonItemToCurrentPanel(sendButton, "Send to Braledor");
        return this;
    }

    /// <summary>
    /// Settings button with no availability class.
    /// </summary>
    public IBraledorMenuBuilder AddSettingsButton()
    {
        //Settings button
        var cmd = new PushButtonData("Settings", "Settings",
                                            _defaultAssemblyName,
                                            typeof(SettingsCommand).FullName);
        cmd.Image = _isDarkMode ? ImageService.IconToImageSource(settings_dark_16) : ImageService.IconToImageSource(settings_16);
        cmd.LargeImage = _isDarkMode ? ImageService.IconToImageSource(settings_dark_32) : ImageService.IconToImageSource(settings_32);
        cmd.ToolTip = "Braledor Settings Manager.";

        AddRibbonItemToCurrentPanel(cmd, "Settings");
        return this;
    }

    /// <summary>
    /// Premium tool; its setup matches Find &amp; Replace except for the command, icons and label.
    /// </summary>
    public IBraledorMenuBuilder AddSpellCheckButton()
    {
        //spellcheck button
        var cmd = new PushButtonData("CheckSpellingCommand", "Spell" + Environment.NewLine + "Check",
                                            _defaultAssemblyName,
                                            typeof(CheckSpellingCommand).FullName);
        cmd.AvailabilityClassName = typeof(PremiumToolsAvailability).FullName;
        cmd.Image = _isDarkMode ? ImageService.IconToImageSource(spellcheck_dark_16) : ImageService.IconToImageSource(spellcheck_16);
        cmd.LargeImage = _isDarkMode ? ImageService.IconToImageSource(spellcheck_dark_32) : ImageService.IconToImageSource(spellcheck_32);
        cmd.ToolTip = "Allows users to spellcheck system/project\nparameters.\n\nSpell Check is an Braledor for Revit premium\nfeature.";

        cmd.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, HelpPath));

        AddRibbonItemToCurrentPanel(cmd, "Spell Check");
        return this;
    }

    /// <summary>
    /// Builds a Web split button with six children, most of them project pages gated by
    /// ProjectCommandsAvailability.
    /// </summary>
    public IBraledorMenuBuilder AddWebButton()
    {
        // The split button and its first child are both named "Web"; one is data for the split
        // container and the other is a child push button.
        var splitButtonData = new SplitButtonData("Web", "Web");
        splitButtonData.Image = _isDarkMode ? ImageService.IconToImageSource(logo_dark_16) : ImageService.IconToImageSource(logo);
        splitButtonData.LargeImage = _isDarkMode ? ImageService.IconToImageSource(logo_dark_32) : ImageService.IconToImageSource(logo_32);
        splitButtonData.ToolTip = "View the Braledor web page";

        // The main child runs ProjectCommand and has no availability class, so it is not gated
        // like the five project-page buttons after it.
        var main = new PushButtonData("Web", "Web",
                                            _defaultAssemblyName,
                                            typeof(SyvoVex.Commands.Web.ProjectCommand).FullName);
        main.Image = _isDarkMode ? ImageService.IconToImageSource(logo_dark_16) : ImageService.IconToImageSource(logo);
        main.LargeImage = _isDarkMode ? ImageService.IconToImageSource(logo_dark_32) : ImageService.IconToImageSource(logo_32);
        main.ToolTip = "View the Braledor web page";

        var viewPlans = new PushButtonData("View Plans", "View Plans",
                                            _defaultAssemblyName,
                                            typeof(ViewPlansCommand).FullName);
        // The last five children share this class; their tooltips say they become active after
        // data has been exchanged with a project.
        viewPlans.AvailabilityClassName = typeof(ProjectCommandsAvailability).FullName;
        viewPlans.Image = _isDarkMode ? ImageService.IconToImageSource(blueprint_dark_16) : ImageService.IconToImageSource(blueprint_16);
        viewPlans.LargeImage = _isDarkMode ? ImageService.IconToImageSource(blueprint_dark_32) : ImageService.IconToImageSource(blueprint_32);
        viewPlans.ToolTip = "Select view plans to view them in the\nproject.\n\nActive after exchanging data with any\nBraledor project.";

        var trackChanges = new PushButtonData("Track Changes", "Track Changes",
                                            _defaultAssemblyName,
                                            typeof(TrackChangesCommand).FullName);
        trackChanges.AvailabilityClassName = typeof(ProjectCommandsAvailability).FullName;
        trackChanges.Image = _isDarkMode ? ImageService.IconToImageSource(book_dark_16) : ImageService.IconToImageSource(book_16);
        trackChanges.LargeImage = _isDarkMode ? ImageService.IconToImageSource(book_dark_32) : ImageService.IconToImageSource(book_32);
        trackChanges.ToolTip = "Open the Track Changes page for this\nproject in Braledor.\n\nActive after exchanging data with any\nBraledor project.";

        var shareFiles = new PushButtonData("Share Files", "Share Files",
                                            _defaultAssemblyName,
                                            typeof(ShareFilesCommand).FullName);
        shareFiles.AvailabilityClassName = typeof(ProjectCommandsAvailability).FullName;
        shareFiles.Image = _isDarkMode ? ImageService.IconToImageSource(share_dark_16) : ImageService.IconToImageSource(share_16);
        shareFiles.LargeImage = _isDarkMode ? ImageService.IconToImageSource(share_dark_32) : ImageService.IconToImageSource(share_32);
        shareFiles.ToolTip = "Open the Share Files page for this project\nin Braledor.\n\nActive after exchanging data with any\nBraledor project.";

        var reports = new PushButtonData("Run Reports", "Run Reports",
                                            _defaultAssemblyName,
                                            typeof(ReportsCommand).FullName);
        reports.AvailabilityClassName = typeof(ProjectCommandsAvailability).FullName;
        reports.Image = _isDarkMode ? ImageService.IconToImageSource(audit_dark_16) : ImageService.IconToImageSource(audit_16);
        reports.LargeImage = _isDarkMode ? ImageService.IconToImageSource(audit_dark_32) : ImageService.IconToImageSource(audit_32);
        reports.ToolTip = "Open the Run Reports page for this project\nin Braledor.\n\nActive after exchanging data with any\nBraledor project.";

        var punchDoors = new PushButtonData("Punch Doors", "Punch Doors",
                                            _defaultAssemblyName,
                                            typeof(PunchDoorsCommand).FullName);
        punchDoors.AvailabilityClassName = typeof(ProjectCommandsAvailability).FullName;
        punchDoors.Image = _isDarkMode ? ImageService.IconToImageSource(punch_dark_16) : ImageService.IconToImageSource(punch_16);
        punchDoors.LargeImage = _isDarkMode ? ImageService.IconToImageSource(punch_dark_32) : ImageService.IconToImageSource(punch_32);
        punchDoors.ToolTip = "Open the Punch Doors page for this project\nin Braledor.\n\nActive after exchanging data with any\nBraledor project.";

        // Uses the split-specific helper, which casts straight to SplitButton, in place of the
        // pulldown helper used by Help and Retrieve.
        AddCustomSplitItemToCurrentPanel(splitButtonData, main, viewPlans, trackChanges, shareFiles, reports, punchDoors);

        return this;
    }

    #endregion Ribbon Button methods

    #region private helper methods

    /// <summary>
    /// Shared path for single buttons; toolTipTitle is accepted but not used in the body.
    /// </summary>
    private void AddRibbonItemToCurrentPanel(RibbonItemData ribbonItem, string toolTipTitle)
    {
        // Must come before AddItem so a missing panel raises InvalidOperationException, not
        // NullReferenceException.
        CheckIsPanelCreated();

        _currentPanel.AddItem(ribbonItem);
    }

    /// <summary>
    /// Takes either pulldown or split data, adds it, then attaches the children by type checks on
    /// the item Revit returns.
    /// </summary>
    private void AddDownItemToCurrentPanel(RibbonItemData pulldownButtonData, params PushButtonData[] childPushButtonDatas)
    {
        CheckIsPanelCreated();

        // AddItem returns the created RibbonItem, whose runtime type follows the data passed:
        // PulldownButtonData gives a PulldownButton and SplitButtonData gives a SplitButton.
        RibbonItem ribbonItem = _currentPanel.AddItem(pulldownButtonData);
        // A SplitButton also passes this check, being a PulldownButton subtype, so split buttons
        // get their children here too.
        if (ribbonItem is PulldownButton pulldownButton)
        {
            foreach (var child in childPushButtonDatas)
            {
                pulldownButton.AddPushButton(child);
            }
        }

        // Runs after the children are added and applies only to split buttons; plain pulldowns
        // skip it.
        if (ribbonItem is SplitButton splitButton)
        {
            // With synchronization off, the split button's top part does not switch to the child
            // clicked last.
            splitButton.IsSynchronizedWithCurrentItem = false;
        }
    }

    /// <summary>
    /// Adds a split button and its children; unlike AddDownItemToCurrentPanel it has no type check
    /// and expects the result to be a SplitButton.
    /// </summary>
    private void AddCustomSplitItemToCurrentPanel(SplitButtonData splitButtonData, params PushButtonData[] pushButtonDatas)
    {
        CheckIsPanelCreated();

        // The as cast yields null if AddItem returns some other item type.
        SplitButton splitButton = _currentPanel.AddItem(splitButtonData) as SplitButton;

        foreach (PushButtonData pushButtonData in pushButtonDatas)
        {
            splitButton.AddPushButton(pushButtonData);
        }

        // Same setting as the split branch in AddDownItemToCurrentPanel, applied after all
        // children are added.
        splitButton.IsSynchronizedWithCurrentItem = false;
    }

    /// <summary>
    /// Guard shared by every add helper; it enforces the Build, then CreatePanel, then Add order.
    /// </summary>
    private void CheckIsPanelCreated()
    {
        // _currentPanel is null after Build and before the first CreatePanel.
        if (_currentPanel == null)
        {
            throw new InvalidOperationException("Ribbon panel is not created.");
        }
    }

    #endregion private helper methods
}
