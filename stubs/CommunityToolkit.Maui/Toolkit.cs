// Stand-in for CommunityToolkit.Maui: the two converters the pages' XAML uses, a toast written to
// standard output (there is no native toast here) and the builder extension that MauiProgram calls.
using System.Globalization;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]

namespace CommunityToolkit.Maui
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>
        /// Registers nothing in this stub, unlike the toolkit's method, which sets up the toolkit's
        /// handlers and services.
        /// </summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast
    {
        public string Text { get; private init; } = "";

        public static Toast Make(string text) => new() { Text = text };

        public Task Show()
        {
            Console.WriteLine($"[toast] {Text}");
            return Task.CompletedTask;
        }
    }
}

namespace CommunityToolkit.Maui.Converters
{
    public class InvertedBoolConverter : IValueConverter, IMarkupExtension
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is not true;

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => value is not true;

        public object ProvideValue(IServiceProvider serviceProvider) => this;
    }

    public class BoolToObjectConverter : IValueConverter
    {
        public object? TrueObject { get; set; }

        public object? FalseObject { get; set; }

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is true ? TrueObject : FalseObject;

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => Equals(value, TrueObject);
    }
}
