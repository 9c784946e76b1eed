/*
 * Converts a GDI icon to a WPF image source by copying from its handle over the icon's full width
 * and height.
 */
namespace SyvoVex.Services
{
	using System.Windows.Interop;
	using System.Windows.Media.Imaging;

	public static class ImageService
	{
		public static System.Windows.Media.ImageSource IconToImageSource(System.Drawing.Icon icon)
		{
			return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, 
				new System.Windows.Int32Rect(0, 0, icon.Width, icon.Height),
				BitmapSizeOptions.FromEmptyOptions());
		}
	}
}
