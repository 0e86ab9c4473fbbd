/*
 * Loads images for the plug-in's user interface, either as PNG resources embedded in this assembly
 * or as files in the assembly's folder.
 */
using Autodesk.Revit.UI;
using System;
using System.Reflection;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace DRATAVIO.Catalog
{
    public static class ImageUtils
    {
        //use embedded path to load image
        public static ImageSource GetEmbeddedResourceImage(string embeddedPath)
        {           
            Assembly assembly = Assembly.GetExecutingAssembly();
            // embeddedPath is the manifest resource name; a name not found gives a null stream,
            // which the decoder rejects with an exception.
            Stream resourceStream = assembly.GetManifestResourceStream(embeddedPath);

            var bitmapDecoder = new PngBitmapDecoder(resourceStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            // Only the first frame of the PNG is returned.
            return bitmapDecoder.Frames[0];
            
        }

        //load an image that sits beside the plug-in assembly
        public static ImageSource LoadImageFromDisk(string file_name)
        {
            string image_dir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string temp_path = Path.Combine(image_dir, file_name);

            if (File.Exists(temp_path))
            {
                // When no such file sits beside the assembly, null comes back instead.
                return new BitmapImage(new Uri(temp_path));
            }
            return null;
        }
    }
}
