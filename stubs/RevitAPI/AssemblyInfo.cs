// Stand-in for Revit's API: the version of RevitAPI.dll it stands in for (Revit 2024), which the add-in reads
// to choose between older and newer API calls.
[assembly: System.Reflection.AssemblyVersion("24.0.0.0")]
