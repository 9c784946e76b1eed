using System.IO;

namespace SyvoVex.Views.Properties
{
    /// <summary>
    /// The views' binary resources: the drag cursor of the parameter tree (a blank placeholder cursor).
    /// </summary>
    internal static class Resources
    {
        internal static byte[] cursor
        {
            get
            {
                using var stream = typeof(Resources).Assembly.GetManifestResourceStream("SyvoVex.Views.Resources.cursor.cur");
                using var bytes = new MemoryStream();
                stream.CopyTo(bytes);
                return bytes.ToArray();
            }
        }
    }
}
