/*
 * Hands back the very stream it is given, reading and changing nothing, so the caller keeps
 * ownership and position of it.
 */
using FWmobile.DependencyServices;
using System.IO;

[assembly: Xamarin.Forms.Dependency(typeof(FWmobile.Droid.DependencyServices.ImageConverter))]

namespace FWmobile.Droid.DependencyServices
{
    public class ImageConverter : IImageConverter
    {
        public Stream ConvertPngToJpeg(Stream stream)
        {
            return stream;
        }
    }
}
