/*
 * Converts a HEIC image to another format chosen by the output file's extension, using Magick.NET.
 * Main reads a key, an input path, an output path and an optional quality from the arguments. It
 * returns with no output if any check fails, and otherwise prints "1" on success or the exception
 * message on failure.
 */
using System;
using ImageMagick;

namespace HeicConvert
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                return;
            }
            
            string key = args[0];
            string inputPath = args[1];
            string outputPath = args[2];
            
            // Determine format from output extension
            string outputExt = System.IO.Path.GetExtension(outputPath).ToLower();
            string outputFormat = "jpg"; // default
            if (!string.IsNullOrEmpty(outputExt))
            {
                // An extension such as ".PNG" becomes "png", while a path with no extension keeps
                // the default "jpg".
                outputFormat = outputExt.Substring(1); // remove the dot
            }
            
            int quality = 100;
            if (args.Length > 3)
            {
                // Out-of-range values such as 0 or 150, and values that are not whole numbers, fall
                // back to 100 rather than failing.
                if (!int.TryParse(args[3], out quality) || quality < 1 || quality > 100) quality = 100;
            }
            
            // Simple security check
            int[] sKey = { 0, 0, 0, 0, 0, 0, 0, 0 };
            // The key must have the same length as sKey and match it element by element, each char
            // compared by its numeric code.
            bool keyValid = key.Length == sKey.Length;
            for (int n = 0; keyValid && n < key.Length; n++)
            {
                if (key[n] != sKey[n])
                {
                    keyValid = false;
                    break;
                }
            }
            if (!keyValid)
            {
                return;
            }
            
            if (!System.IO.File.Exists(inputPath)) return;
            
            // Verify that input file is HEIC (case insensitive)
            string ext = System.IO.Path.GetExtension(inputPath).ToLower();
            if (!ext.Equals(".heic", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            
            try
            {
                using (var image = new MagickImage(inputPath))
                {
                    // Enum.Parse ignores case here and throws for a name that is not a
                    // MagickFormat member, and the catch below prints that exception's message.
                    image.Format = (MagickFormat)Enum.Parse(typeof(MagickFormat), outputFormat, true);
                    image.Quality = (uint)quality;
                    image.Write(outputPath);
                }
                Console.Write("1");
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
            }
        }
    }
}
