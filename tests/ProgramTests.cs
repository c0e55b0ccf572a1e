/*
 * Builds small font and texture files byte by byte in a fresh temporary folder, runs the program's
 * entry point on them, and checks the PNGs it exports, the files it rebuilds from those PNGs, and
 * its console output. Font and Textures wrap a fixed first glyph or frame in their chunks, and
 * each test supplies the second one. Expected colours come from Entry, so they follow Palette.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;

namespace RedguardFNTImporter.Tests
{
    // Runs the program's own Main with a user's arguments on small files written here.
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// Twelve arbitrary bytes used as the FNHD, BMHD and RDAT payloads, which the round-trip
        /// tests expect back unchanged.
        /// </summary>
        static readonly byte[] Header = Encoding.ASCII.GetBytes("header bytes");
        /// <summary>
        /// Four-byte end marker appended after the last chunk.
        /// </summary>
        static readonly byte[] End = Encoding.ASCII.GetBytes("END ");
        // entry 200 is entry 21 ×4, the one such pair, so a texture colour must map back to its own index first
        static readonly byte[] Palette = Enumerable.Range(0, 768).Select(i => (byte)(i / 3 == 21 ? 2 : i / 3 == 200 ? 8 : i % 3 == 0 ? i / 3 % 64 : i % 3 == 1 ? 63 - i / 3 % 64 : 32 + i / 3 % 8)).ToArray();

        /// <summary>
        /// Ends in a slash because every path here, including the output folders passed to the
        /// program, is built by concatenation.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + "/";

        /// <summary>
        /// CreateDirectory also creates dir itself, so one call prepares both folders.
        /// </summary>
        public ProgramTests() => Directory.CreateDirectory(dir + "png");

        /// <summary>
        /// Recursive delete removes everything the program wrote during the test.
        /// </summary>
        public void Dispose() => Directory.Delete(dir, true);

        static byte[] Join(params byte[][] parts) => parts.SelectMany(p => p).ToArray();

        /// <summary>
        /// Name, then the payload length in four bytes reversed from BitConverter's order, which is
        /// big-endian on a little-endian machine: 12 bytes give 00 00 00 0C.
        /// </summary>
        static byte[] Chunk(string name, byte[] data) => Join(Encoding.ASCII.GetBytes(name), BitConverter.GetBytes(data.Length).Reverse().ToArray(), data);

        /// <summary>
        /// A 32-bit value, a 16-bit value one higher, 16-bit width and height, then width × height
        /// pixel indices; Glyph(9, 3, 1, 10, 11, 12) is a 10-byte header plus 3 pixels.
        /// </summary>
        static byte[] Glyph(int unknown0, short width, short height, params byte[] pixels) =>
            Join(BitConverter.GetBytes(unknown0), BitConverter.GetBytes((short)(unknown0 + 1)), BitConverter.GetBytes(width), BitConverter.GetBytes(height), pixels);

        /// <summary>
        /// Same layout BBMPTextureStruct reads: type 256, width, height, 12 bytes with the flag
        /// fifth, then the pixels.
        /// </summary>
        static byte[] Frame(byte flag, short width, short height, params byte[] pixels) =>
            Join(BitConverter.GetBytes((short)256), BitConverter.GetBytes(width), BitConverter.GetBytes(height), new byte[] { 0, 0, 0, 0, flag, 0, 0, 0, 0, 0, 0, 0 }, pixels);

        /// <summary>
        /// The fixed first glyph is 2×3 with pixels 1 to 6.
        /// </summary>
        static byte[] Font(byte[] secondGlyph) =>
            Join(Chunk("FNHD", Header), Chunk("BPAL", Palette), Chunk("FBMP", Join(Glyph(7, 2, 3, 1, 2, 3, 4, 5, 6), secondGlyph)), Chunk("RDAT", Header), End);

        /// <summary>
        /// The fixed first frame is 2×2 with pixels 1 to 4.
        /// </summary>
        static byte[] Textures(byte[] secondFrame) =>
            Join(Chunk("BMHD", Header), Chunk("BPAL", Palette), Chunk("BBMP", Join(Frame(1, 2, 2, 1, 2, 3, 4), secondFrame)), End);

        /// <summary>
        /// Fonts are checked at scale 1 and textures at scale 4; Entry(3, 4) is (12, 240, 140).
        /// </summary>
        static Color Entry(int index, int scale) => Color.FromArgb(Palette[index * 3] * scale, Palette[index * 3 + 1] * scale, Palette[index * 3 + 2] * scale);

        static string Run(params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Output is captured so tests can search the program's messages, and the finally block
            // restores the real writer even if Main throws.
            Console.SetOut(output);
            try
            {
                // The argument array is wrapped because a bare string[] would be taken as the
                // parameter list itself, one string per parameter.
                Assembly.Load("RedguardFNTImporter").EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        static void SavePng(string path, int width, params Color[] pixels)
        {
            // Pixels are row-major and height is pixels.Length / width, so width 2 with four
            // colours gives a 2×2 image.
            using (Bitmap image = new Bitmap(width, pixels.Length / width))
            {
                for (int i = 0; i < pixels.Length; i++)
                {
                    image.SetPixel(i % width, i / width, pixels[i]);
                }
                image.Save(path, ImageFormat.Png);
            }
        }

        static void AssertPng(string path, int width, int height, int x, int y, Color expected)
        {
            using (Bitmap image = new Bitmap(path))
            {
                Assert.Equal(new Size(width, height), image.Size);
                // ToArgb compares only channel values, while Color equality also weighs how the
                // colour was created.
                Assert.Equal(expected.ToArgb(), image.GetPixel(x, y).ToArgb());
            }
        }

        [Fact]
        public void ExtractWritesGlyphsInPaletteColours()
        {
            File.WriteAllBytes(dir + "FONT.FNT", Font(Glyph(9, 3, 1, 10, 11, 12)));

            Assert.Contains("Export complete!", Run(dir + "FONT.FNT", dir + "png/"));

            // In the 2×3 first glyph, pixel (1, 2) is byte 2 × 2 + 1 = 5, value 6; exported files
            // are numbered from 1.
            AssertPng(dir + "png/FONT_Index_1.png", 2, 3, 1, 2, Entry(6, 1));
            AssertPng(dir + "png/FONT_Index_2.png", 3, 1, 2, 0, Entry(12, 1));
        }

        [Fact]
        public void ExtractWritesTexturesInPaletteTimesFour()
        {
            File.WriteAllBytes(dir + "TEX.GXA", Textures(Frame(2, 3, 2, 20, 21, 22, 23, 24, 25)));

            Assert.Contains("Export complete!", Run(dir + "TEX.GXA", dir + "png/"));

            // Pixel (0, 1) of the 2×2 first frame is byte 2, value 3, drawn at four times its
            // palette colour.
            AssertPng(dir + "png/TEX_Texture_1.png", 2, 2, 0, 1, Entry(3, 4));
            AssertPng(dir + "png/TEX_Texture_2.png", 3, 2, 1, 1, Entry(24, 4));
        }

        [Fact]
        public void ImportPutsEachPngBackIntoItsOwnGlyph()
        {
            byte[] font = Font(Glyph(9, 3, 1, 10, 11, 12));
            File.WriteAllBytes(dir + "FONT.FNT", font);
            Run(dir + "FONT.FNT", dir + "png/");

            Assert.Contains("Import complete!", Run(dir + "FONT.FNT", dir + "png/", dir + "SAME.FNT"));
            // With unchanged PNGs the rebuilt file must match the input byte for byte.
            Assert.Equal(font, File.ReadAllBytes(dir + "SAME.FNT"));

            SavePng(dir + "png/FONT_Index_2.png", 2, Entry(30, 1), Entry(31, 1), Entry(32, 1), Entry(33, 1));
            Run(dir + "FONT.FNT", dir + "png/", dir + "NEW.FNT");
            // The 2×2 PNG resizes only the second glyph, whose leading 9 and 10 stay; entry 30
            // also equals entry 94, yet index 30 is expected.
            Assert.Equal(Font(Glyph(9, 2, 2, 30, 31, 32, 33)), File.ReadAllBytes(dir + "NEW.FNT"));

            // A file holding both a glyph chunk and a frame chunk must round-trip unchanged too.
            byte[] both = Join(Chunk("FNHD", Header), Chunk("BPAL", Palette), Chunk("FBMP", Glyph(7, 1, 1, 5)), Chunk("BBMP", Frame(1, 1, 1, 6)), End);
            File.WriteAllBytes(dir + "BOTH.FNT", both);
            Directory.CreateDirectory(dir + "both");
            Run(dir + "BOTH.FNT", dir + "both/");
            Run(dir + "BOTH.FNT", dir + "both/", dir + "BOTH_NEW.FNT");
            Assert.Equal(both, File.ReadAllBytes(dir + "BOTH_NEW.FNT"));
        }

        [Fact]
        public void ImportPutsEachPngBackIntoItsOwnFrame()
        {
            byte[] textures = Textures(Frame(2, 3, 2, 20, 21, 22, 23, 24, 25));
            File.WriteAllBytes(dir + "TEX.GXA", textures);
            Run(dir + "TEX.GXA", dir + "png/");

            Assert.Contains("Import complete!", Run(dir + "TEX.GXA", dir + "png/", dir + "SAME.GXA"));
            Assert.Equal(textures, File.ReadAllBytes(dir + "SAME.GXA"));

            SavePng(dir + "png/TEX_Texture_2.png", 1, Entry(40, 4), Entry(41, 4));
            Run(dir + "TEX.GXA", dir + "png/", dir + "NEW.GXA");
            // Scale-4 colours map back to indices 40 and 41, and type 256 and flag 2 are kept.
            Assert.Equal(Textures(Frame(2, 1, 2, 40, 41)), File.ReadAllBytes(dir + "NEW.GXA"));
        }

        [Fact]
        public void ImportReportsAColourOutsideThePaletteAndGoesOn()
        {
            File.WriteAllBytes(dir + "FONT.FNT", Font(Glyph(9, 3, 1, 10, 11, 12)));
            Run(dir + "FONT.FNT", dir + "png/");
            // (1, 2, 3) matches no entry, since red 1 needs index 1, 65, 129 or 193, whose green
            // is 62.
            SavePng(dir + "png/FONT_Index_2.png", 2, Entry(30, 1), Color.FromArgb(1, 2, 3));

            string output = Run(dir + "FONT.FNT", dir + "png/", dir + "NEW.FNT");

            Assert.Contains("Cannot find color (1, 2, 3)", output);
            Assert.Contains("Import complete!", output);
            Assert.True(File.Exists(dir + "NEW.FNT"));
        }

        [Fact]
        public void OtherArgumentCountsPrintUsage()
        {
            // With no arguments the program prints usage instead of exporting or importing.
            Assert.StartsWith("Usage:", Run());
        }
    }
}
