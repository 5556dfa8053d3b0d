/*
 * Converts a bitmap into ESC/POS raster bytes for a receipt printer. GetBitmapData rescales the
 * image to PrintOptions.dPrinterMult dots wide and turns each pixel into a dot by a darkness
 * threshold. ImageToEscPos then packs those dots into 24-dot-high column bands sent with the ESC *
 * command.
 */
using System;
using System.IO;
using System.Text;
using Drawing = System.Drawing;


namespace Printeri
{
    public class Image
    {
        public static BitmapData GetBitmapData(System.Drawing.Bitmap bmp)
        {
            var threshold = 127;
            var index = 0;
            // Scale is target width over source width. For example, 200 / 400 = 0.5 turns a
            // 400×300 image into 200×150 dots, which keeps the aspect ratio.
            double multiplier = PrintOptions.dPrinterMult / bmp.Width;
            int newHeight = (int)(bmp.Height * multiplier);
            int newWidth = (int)(bmp.Width * multiplier);
            var dots = new System.Collections.BitArray(newWidth * newHeight);

            for (var y = 0; y < newHeight; y++)
            {
                for (var x = 0; x < newWidth; x++)
                {
                    // Nearest-neighbour sampling: dividing by the scale maps each output dot back
                    // to a source pixel, so x = 10 at scale 0.5 reads source column 20.
                    int newX = (int)(x / multiplier);
                    int newY = (int)(y / multiplier);
                    var color = bmp.GetPixel(newX, newY);
                    // Weighted grey level. Anything darker than 127 becomes a printed dot, stored
                    // row by row so that dot (x, y) sits at y * width + x.
                    var luminance = (int)(color.R * 0.3 + color.G * 0.59 + color.B * 0.11);
                    dots[index] = (luminance < threshold);
                    index++;
                }
            }

            return new BitmapData()
            {
                Dots = dots,
                Height = (int)(bmp.Height * multiplier),
                Width = (int)(bmp.Width * multiplier)
            };
        }

        public static byte[] ImageToEscPos(System.Drawing.Bitmap image)
        {
            var data = GetBitmapData(image);
            var dots = data.Dots;
            // On a little-endian machine the first two bytes are the low and high width bytes that
            // ESC * expects.
            var width = BitConverter.GetBytes(data.Width);

            var index = 0;
            var stream = new MemoryStream();
            var bw = new BinaryWriter(stream);

            //Additional Line Height and printer initialize
            bw.Write((char)0x1B); bw.Write((char)0x40);
            // ESC a 49 centres the image and ESC 3 0 sets zero line spacing so the bands touch.
            // Chars below 0x80 are written as single bytes by BinaryWriter's default UTF-8
            // encoding.
            bw.Write((char)0x1B); bw.Write((char)0x61); bw.Write((char)49);
            bw.Write((char)0x1B); bw.Write((char)0x33); bw.Write((byte)0);

            while (index < data.Height)
            {
                bw.Write((char)0x1B); bw.Write((char)0x2A);
                // Mode 33 is 24-dot double density, so each column takes three bytes.
                bw.Write((byte)33); bw.Write(width[0]); bw.Write(width[1]);
                for (var x = 0; x < data.Width; ++x)
                {
                    for (var k = 0; k < 3; ++k)
                    {
                        byte slice = 0;
                        for (var b = 0; b < 8; ++b)
                        {
                            // index is a multiple of 24, so (index / 8) + k selects one of the
                            // band's three 8-row strips. For example, index 24, k 1 and b 2 give
                            // row 34. The top row of each strip goes into the high bit.
                            var y = (((index / 8) + k) * 8) + b;
                            var i = (y * data.Width) + x;
                            var dot = false;

                            // Rows past the bottom of the image fill the last band with blank
                            // dots.
                            if (i < dots.Length)
                            {
                                dot = dots[i];
                            }

                            slice |= (byte)((dot ? 1 : 0) << (7 - b));
                        }
                        bw.Write(slice);
                    }
                }
                index += 24;
                // A line feed after each band advances the paper. For example, 150 rows give bands
                // starting at 0, 24, …, 144, seven in all.
                bw.Write('\n');
            }

            bw.Flush();
            var array = stream.ToArray();
            bw.Dispose();
            return array;
        }
    }

    public class BitmapData
    {
        public System.Collections.BitArray Dots { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
    }
}
