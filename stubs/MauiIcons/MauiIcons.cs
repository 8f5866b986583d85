// Stand-in for the MauiIcons packages: the Material outlined icons that the pages use, by their
// numbers, the {mi:MaterialOutlined} markup extension and the MauiIcon view. Each icon is its
// Material Icons code point; no font file ships.
using MauiIcons.Material.Outlined;

[assembly: XmlnsDefinition("http://www.aathifmahir.com/dotnet/2022/maui/icons", "MauiIcons.Core")]
[assembly: XmlnsDefinition("http://www.aathifmahir.com/dotnet/2022/maui/icons", "MauiIcons.Material.Outlined")]

namespace MauiIcons.Material.Outlined
{
    public enum MaterialOutlinedIcons
    {
        Add = 74,
        BreakfastDining = 301,
        Cancel = 359,
        Check = 392,
        Close = 413,
        Delete = 529,
        Edit = 648,
        Refresh = 1603,
        Save = 1676,
        ShoppingCart = 1766,
        Store = 1897,
    }

    public static class MaterialOutlinedGlyphs
    {
        /// <summary>
        /// Icons outside this switch throw in this stub, while the package has a glyph for every
        /// Material outlined icon.
        /// </summary>
        public static string Glyph(this MaterialOutlinedIcons icon) => ((char)(icon switch
        {
            MaterialOutlinedIcons.Add => 0xE145,
            MaterialOutlinedIcons.BreakfastDining => 0xEA54,
            MaterialOutlinedIcons.Cancel => 0xE5C9,
            MaterialOutlinedIcons.Check => 0xE5CA,
            MaterialOutlinedIcons.Close => 0xE5CD,
            MaterialOutlinedIcons.Delete => 0xE872,
            MaterialOutlinedIcons.Edit => 0xE3C9,
            MaterialOutlinedIcons.Refresh => 0xE5D5,
            MaterialOutlinedIcons.Save => 0xE161,
            MaterialOutlinedIcons.ShoppingCart => 0xE8CC,
            MaterialOutlinedIcons.Store => 0xE8D1,
            _ => throw new ArgumentOutOfRangeException(nameof(icon)),
        })).ToString();
    }

    public class MaterialOutlinedExtension : IMarkupExtension<ImageSource>
    {
        public MaterialOutlinedIcons Icon { get; set; }

        /// <summary>
        /// Sets only the glyph, unlike the package, whose extension also names its icon font as the
        /// font family.
        /// </summary>
        public ImageSource ProvideValue(IServiceProvider serviceProvider) => new FontImageSource { Glyph = Icon.Glyph() };

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}

namespace MauiIcons.Core
{
    public class MauiIcon : Label
    {
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(MaterialOutlinedIcons), typeof(MauiIcon),
            propertyChanged: (bindable, _, icon) => ((MauiIcon)bindable).Text = ((MaterialOutlinedIcons)icon).Glyph());

        public MaterialOutlinedIcons Icon
        {
            get => (MaterialOutlinedIcons)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }
}
