// Stand-in for Revit's API: the version of RevitAPI.dll it stands in for (Revit 2025), which the add-in reads
// to choose between older and newer API calls.
[assembly: System.Reflection.AssemblyVersion("25.0.0.0")]
