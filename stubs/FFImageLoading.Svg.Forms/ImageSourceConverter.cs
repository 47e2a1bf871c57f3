// Stands in for FFImageLoading.Forms.ImageSourceConverter: turns "resource://", http(s) or file strings into an ImageSource.
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class ImageSourceConverter : TypeConverter
    {
        private const string ResourcePrefix = "resource://";

        public override object ConvertFromInvariantString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            if (value.StartsWith(ResourcePrefix, StringComparison.OrdinalIgnoreCase))
            {
                var name = value.Substring(ResourcePrefix.Length);
                var assembly = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !a.IsDynamic)
                    .FirstOrDefault(a => a.GetManifestResourceNames().Contains(name))
                    ?? throw new FileNotFoundException($"No loaded assembly holds the embedded resource '{name}'.", name);
                var source = ImageSource.FromResource(name, assembly);
                // The resource's name stays readable, so the phone stand-in can say which image it shows.
                source.ClassId = name;
                return source;
            }

            if (value.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                || value.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                return ImageSource.FromUri(new Uri(value));
            }

            return ImageSource.FromFile(value);
        }
    }
}
