// Stand-in for Revit as the program that loads the add-in, doing Revit's part and no more: it reads the add-in
// manifest, loads the assembly it names, creates the application class, calls OnStartup with the stand-in
// UIControlledApplication, prints the ribbon the add-in built and the result, then calls OnShutdown.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;

var folder = AppContext.BaseDirectory;
var addIn = XDocument.Load(Path.Combine(folder, "SyvoVex.addin")).Root.Element("AddIn");
var assembly = Assembly.LoadFrom(Path.Combine(folder, addIn.Element("Assembly").Value));
var application = (IExternalApplication)Activator.CreateInstance(assembly.GetType(addIn.Element("FullClassName").Value, true));
var revit = new UIControlledApplication(new ControlledApplication());

Console.WriteLine($"Loaded {addIn.Element("Name").Value}: {application.GetType().FullName}");
Result result;
try
{
    result = application.OnStartup(revit);
}
catch (Exception ex)
{
    Console.WriteLine($"OnStartup threw: {ex}");
    result = Result.Failed;
}

foreach (var (tab, panels) in revit.Tabs)
{
    Console.WriteLine($"Tab {tab}");
    foreach (var panel in panels)
    {
        Console.WriteLine($"  Panel {panel.Name}");
        foreach (var item in panel.GetItems())
        {
            Console.WriteLine($"    {Describe(item)}");
            if (item is PulldownButton pulldown)
                foreach (var child in pulldown.GetItems())
                    Console.WriteLine($"      {Describe(child)}");
        }
    }
}

Console.WriteLine($"OnStartup: {result}");
if (result != Result.Succeeded)
{
    // Revit would only say that the add-in failed to start; its log says at which step.
    var log = assembly.GetReferencedAssemblies().Select(Assembly.Load).Select(a => a.GetType("SyvoVex.Services.LoggerService")).FirstOrDefault(t => t != null);
    Console.WriteLine("The add-in's log:");
    Console.WriteLine(log?.GetMethod("GetLog").Invoke(null, null));
}

Console.WriteLine($"OnShutdown: {application.OnShutdown(revit)}");
return result == Result.Succeeded ? 0 : 1;

static string Describe(RibbonItem item) => item is PushButton button
    ? $"{button.Name} \"{button.ItemText.Replace(Environment.NewLine, " ")}\" -> {button.ClassName} (availability: {button.AvailabilityClassName ?? "always"})"
    : $"{item.Name} \"{item.ItemText.Trim()}\" ({item.GetType().Name})";
