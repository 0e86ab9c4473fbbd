// A stand-in for the designer program (mixer.exe), which can't be had here. It reads its arguments as
// CommandMixer writes them: [-T] -IOUTPUT:scale:width:height 1 1 1 1 0 "<output>.jpg". What a user would
// pick in the designer comes from picks.txt in its working folder, one "name<TAB>product id" a line, the id
// empty for a colour with no catalogue product. It writes a JPEG of width x scale by height x scale pixels,
// a unit a cell with a shade for each pick by turns, and beside it the picks as the material list
// "<output>.txt".
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Mixer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string[] output = args.First(a => a.StartsWith("-IOUTPUT:")).Split(':');
            int scale = Int32.Parse(output[1]);
            int width = (int)Double.Parse(output[2]);
            int height = (int)Double.Parse(output[3]);
            string image_file = args.Last();
            string[] picks = File.ReadAllLines("picks.txt").Where(l => l.Length > 0).ToArray();

            using (Bitmap image = new Bitmap(width * scale, height * scale))
            using (Graphics graphics = Graphics.FromImage(image))
            {
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        Color shade = Color.FromArgb(picks[(x + y) % picks.Length].GetHashCode() | unchecked((int)0xFF000000));
                        using (Brush brush = new SolidBrush(shade))
                        {
                            graphics.FillRectangle(brush, x * scale, y * scale, scale, scale);
                        }
                    }
                }
                image.Save(image_file, ImageFormat.Jpeg);
            }
            File.WriteAllLines(Path.ChangeExtension(image_file, ".txt"), picks);
        }
    }
}
