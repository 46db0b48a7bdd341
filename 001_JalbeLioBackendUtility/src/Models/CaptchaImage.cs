/*
 * Makes captcha codes and draws them. GetNewCaptchaID returns five distinct digits in random
 * order. GetCaptchImage draws the given text in green italic, at a random size and offset, on a
 * white bitmap of the requested size, then scatters random dots over it. The caller owns the
 * returned Image and must dispose it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace JalbeLioBackend.Utility.Models
{
    public class CaptchaImage
    {
        public static string GetNewCaptchaID()
        {
            // Sorting by a fresh Guid shuffles the ten digits, and taking five gives no repeats,
            // e.g. "30817". A leading zero is possible, so the code is a string.
            var values = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }.OrderBy(x => Guid.NewGuid()).Take(5);
            return string.Join("", values);
        }

        public static Image GetCaptchImage(string text, int height, int width)
        {
            // Seeded from the current millisecond, so calls made in the same millisecond draw
            // identical layouts.
            Random RandomNumberGen = new Random(DateTime.Now.Millisecond);
            var font = new Font("hhhh", RandomNumberGen.Next(15, 30), FontStyle.Italic);
            Image objImage = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(objImage);
            g.MeasureString(text, font);
            objImage = new Bitmap(width, height);
            g = Graphics.FromImage(objImage);
            g.Clear(Color.White);
            Brush objBrush = new SolidBrush(Color.Green);
            g.DrawString(text, font, objBrush, RandomNumberGen.Next(5, 50), RandomNumberGen.Next(2, 10));
            // Next(200, 250) is drawn again at every loop check, so the dot count varies.
            for (int intI = 0; intI < RandomNumberGen.Next(200, 250); intI++)
            {
                g.DrawString(".", font, objBrush, RandomNumberGen.Next(0, width), RandomNumberGen.Next(-20, height));
            }
            g.Save();
            objBrush.Dispose();
            g.Dispose();
            return objImage;
        }

    }
}
