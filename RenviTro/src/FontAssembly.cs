/*
 * Opens a font embedded as a manifest resource in this assembly, chosen by matching the enum
 * member's name; Watermark yields null instead of a stream.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace RenviTro
{
	public class FontAssembly
	{
		public Stream GetFontStream(SignatureFont fontName)
		{
			if (fontName != SignatureFont.Watermark)
			{
				string resource = null;
				var assembly = GetType().GetTypeInfo().Assembly;
				// First throws if no resource name contains the enum name; if several do, the
				// earliest listed wins.
				resource = assembly.GetManifestResourceNames().First(r => r.Contains(fontName.ToString()));
				return assembly.GetManifestResourceStream(resource);
			}
			return null;
		}

		public enum SignatureFont
		{
			Watermark,
			ArchitectsDaughterRegular,
			ArizoniaRegular,
			EngagementRegular,
			MrDafoeRegular,
			ParisienneRegular
		}

		public static void Initialize() { }
	}
}
