// Stand-in for Plugin.Iconize, written from the app's calls: Iconize.With(new Fonts.MaterialModule()) at
// start-up, and IconLabel / IconButton (a Label and a Button whose Text is an icon key such as
// "md-search"), styled with Label and Button styles. The key is kept as the text: nothing in the app
// depends on the glyph it maps to, and a text-mode device shows the key.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Plugin.Iconize
{
    /// <summary>A set of icons (an icon font) that can be registered.</summary>
    public interface IIconModule
    {
    }

    public static class Iconize
    {
        static readonly List<IIconModule> modules = new List<IIconModule>();

        /// <summary>The registered icon modules.</summary>
        public static IReadOnlyList<IIconModule> Modules => modules;

        /// <summary>Registers an icon module; a module of a kind already registered is not added again.</summary>
        public static void With(IIconModule module)
        {
            if (!modules.Exists(m => m.GetType() == module.GetType()))
                modules.Add(module);
        }
    }

    /// <summary>A label whose Text is an icon key.</summary>
    public class IconLabel : Label
    {
    }

    /// <summary>A button whose Text is an icon key.</summary>
    public class IconButton : Button
    {
    }
}

namespace Plugin.Iconize.Fonts
{
    /// <summary>The Material Design icons (keys "md-...").</summary>
    public class MaterialModule : IIconModule
    {
    }
}
