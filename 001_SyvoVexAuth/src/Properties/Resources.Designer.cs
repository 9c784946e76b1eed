namespace SyvoVex.Auth.Properties
{
    /// <summary>The program's resources (Resources.resx): the window icon.</summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("SyvoVex.Auth.Properties.Resources", typeof(Resources).Assembly);

        internal static global::System.Drawing.Icon sydero => (global::System.Drawing.Icon)ResourceManager.GetObject("sydero");
    }
}
