/*
 * Runs the HeicConvert program end to end by invoking its entry point with argument arrays,
 * capturing what it prints and opening any written image with Magick.NET to check format, size and
 * quality. A successful conversion prints exactly "1", and a refused call prints nothing and
 * writes no file. xUnit builds a new instance for each test, so each gets its own temporary
 * directory.
 */
using System;
using System.IO;
using System.Reflection;
using ImageMagick;
using Xunit;

namespace HeicConvert.Tests
{
    public class ProgramTests
    {
        // The key that Program.cs holds; no command line can carry it.
        static readonly string Key = new string('\0', 8);
        readonly string dir = Directory.CreateTempSubdirectory().FullName;

        static string Run(params string[] args)
        {
            var output = new StringWriter();
            // Redirecting the console before the call lets the returned string hold everything the
            // program printed.
            Console.SetOut(output);
            // The target is null because an entry point is static, and the argument array is
            // wrapped as the single string[] parameter.
            Assembly.Load("HeicConvert").EntryPoint.Invoke(null, new object[] { args });
            return output.ToString();
        }

        [Fact]
        public void ConvertsHeicToTheFormatOfTheExtensionAtTheQuality()
        {
            string outputPath = Path.Combine(dir, "out.jpg");
            Assert.Equal("1", Run(Key, "sample.heic", outputPath, "50"));
            using var image = new MagickImage(outputPath);
            Assert.Equal(MagickFormat.Jpeg, image.Format);
            Assert.Equal((32u, 24u, 50u), (image.Width, image.Height, image.Quality));
        }

        [Theory]
        [InlineData("0")]
        [InlineData("5.5")]
        public void AQualityOutOfRangeOrNotAWholeNumberFallsBackTo100(string quality)
        {
            string outputPath = Path.Combine(dir, "out.jpg");
            // "0" is out of range and "5.5" is not a whole number.
            Run(Key, "sample.heic", outputPath, quality);
            using var image = new MagickImage(outputPath);
            Assert.Equal(100u, image.Quality);
        }

        [Theory]
        [InlineData("out", MagickFormat.Jpeg)]
        [InlineData("out.PNG", MagickFormat.Png)]
        public void NoExtensionGivesJpegAndTheExtensionIsReadInAnyCase(string name, MagickFormat format)
        {
            string outputPath = Path.Combine(dir, name);
            Assert.Equal("1", Run(Key, "sample.heic", outputPath));
            using var image = new MagickImage(outputPath);
            Assert.Equal(format, image.Format);
        }

        [Fact]
        public void RefusedCallsPrintNothingAndWriteNothing()
        {
            string outputPath = Path.Combine(dir, "out.png");
            // The refusals in order: no output path, a wrong key, the key with one extra
            // character, a missing input file, and an input that is not an image.
            Assert.Equal("", Run(Key, "sample.heic"));
            Assert.Equal("", Run("xxxxxxxx", "sample.heic", outputPath));
            Assert.Equal("", Run(Key + "\0", "sample.heic", outputPath));
            Assert.Equal("", Run(Key, Path.Combine(dir, "missing.heic"), outputPath));
            Assert.Equal("", Run(Key, "HeicConvert.Tests.dll", outputPath));
            Assert.False(File.Exists(outputPath));
        }

        [Fact]
        public void AnExtensionThatNamesNoFormatPrintsTheErrorsMessage()
        {
            string outputPath = Path.Combine(dir, "out.nosuchformat");
            // The output contains the error's message, which names the unrecognised extension.
            Assert.Contains("nosuchformat", Run(Key, "sample.heic", outputPath));
            Assert.False(File.Exists(outputPath));
        }
    }
}
