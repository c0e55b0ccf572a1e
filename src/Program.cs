/*
 * Command-line tool that parses an FNT font file into its tagged sections, then either dumps the
 * glyph and texture bitmaps to PNG files or rebuilds the file from edited PNGs. Both modes parse
 * through FNTStruct and fetch sections by tag with List.Find, which returns the first match or
 * null. Export turns palette indices into RGB pixels. Import turns pixels back into indices by
 * searching the palette, replaces the section's list, reserializes every section and writes each
 * one behind a big-endian tag and length, followed by a closing END tag.
 */
using RedguardFNTImporter.src;
using RedguardFNTImporter.src.Structs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace RedguardFNTImporter
{
    class Program
    {

        static void Main(string[] args)
        {
            string input = string.Empty;
            string output = string.Empty;
            string newFile = string.Empty;

            // Exactly two arguments select extraction and exactly three select import; both take
            // the FNT path first and a directory second.
            if (args.Length == 2)
            {
                input = args[0];
                output = args[1];

                Extract(input, output);
            }
            else if (args.Length == 3)
            {
                input = args[0];
                output = args[1];
                newFile = args[2];

                Import(input, output, newFile);
            }
            else
            {
                Console.WriteLine("Usage:\n" +
                    "   Extract data: RedguardFNTImporter.exe \"<FNT file>\" \"<result directory>\" \n" +
                    "   Import data:  RedguardFNTImporter.exe \"<FNT file>\" \"<directory with data for import>\" \"<result FNT file>\"\n\n" +
                    "Examples: \n" +
                    "   Extract: RedguardFNTImporter.exe \"SREDSEL.FNT\" \"D:\\Redguard\\SREDSEL\"\n" +
                    "   Import:  RedguardFNTImporter.exe \"SREDSEL.FNT\" \"D:\\Redguard\\SREDSEL\" \"SREDSEL_NEW.FNT\"");
            }
        }


        private static void Extract(string inputFile, string outputDir)
        {
            // Removes every quote character when the argument ends in one, e.g. D:\out" becomes
            // D:\out.
            if (outputDir.EndsWith("\""))
            {
                outputDir = outputDir.Replace("\"", "");
            }
            // File names are later appended by plain concatenation, so a separator is added, e.g.
            // D:\out becomes D:\out\.
            if (!outputDir.EndsWith("\\") && !outputDir.EndsWith("/"))
            {
                outputDir += "\\";
            }

            using (FileStream fs = new FileStream(inputFile, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReaderBE br = new BinaryReaderBE(fs))
                {
                    FNTStruct font = new FNTStruct(br);
                    // When a section is missing, Find returns null and the cast keeps it null, so
                    // the checks below decide which exports run; both can run for one file.
                    var bmp = (BMPStruct)font.StructsData.Find(x => x.type == FNTFormats.FBMP);
                    var bbmp = (BBMPStruct)font.StructsData.Find(x => x.type == FNTFormats.BBMP);

                    if (bmp != null)
                    {
                        ExportChars(font, inputFile, outputDir);
                    }
                    if (bbmp != null)
                    {
                        ExportTextures(font, inputFile, outputDir);
                    }
                }
            }
            Console.WriteLine("Export complete!");
        }

        private static void ExportChars(FNTStruct font, string inputFile, string outputDir)
        {
            // Needs a BPAL section; each palette entry holds three bytes used as R, G and B.
            var palette = (PaletteStruct)font.StructsData.Find(x => x.type == FNTFormats.BPAL);
            var bmp = (BMPStruct)font.StructsData.Find(x => x.type == FNTFormats.FBMP);

            string destination = string.Empty;
            Bitmap bmpChar;
            Color imgColor;
            int arrayIndex;
            byte colorIndex;

            for (int i = 0; i < bmp.Chars.Count; i++)
            {
                bmpChar = new Bitmap(bmp.Chars[i].Width, bmp.Chars[i].Height, PixelFormat.Format24bppRgb);
                for (int y = 0; y < bmpChar.Height; y++)
                {
                    for (int x = 0; x < bmpChar.Width; x++)
                    {
                        // Pixels are row-major with no padding, e.g. x=2, y=1 in a glyph 5 wide is
                        // index 7.
                        arrayIndex = y * bmp.Chars[i].Width + x;
                        colorIndex = bmp.Chars[i].Content[arrayIndex];
                        // Glyph palette bytes are used directly as 0–255 channels; the alpha of 0
                        // has no effect because the bitmap is 24-bit RGB.
                        imgColor = Color.FromArgb(0, palette.Palette[colorIndex][0], palette.Palette[colorIndex][1], palette.Palette[colorIndex][2]);
                        bmpChar.SetPixel(x, y, imgColor);
                    }
                }
                // The number is one-based and zero-padded to the digit count of the total, e.g.
                // 120 glyphs give NAME_Index_001.png to NAME_Index_120.png, so a string sort on
                // import keeps glyph order.
                destination = outputDir + Path.GetFileNameWithoutExtension(inputFile) + "_Index_" + (i + 1).ToString().PadLeft(bmp.Chars.Count.ToString().Length, '0') + ".png";
                bmpChar.Save(destination, ImageFormat.Png);
            }
        }

        private static void ExportTextures(FNTStruct font, string inputFile, string outputDir)
        {
            var palette = (PaletteStruct)font.StructsData.Find(x => x.type == FNTFormats.BPAL);
            var bbmp = (BBMPStruct)font.StructsData.Find(x => x.type == FNTFormats.BBMP);

            string destination = string.Empty;
            Bitmap bmpTexture;
            Color imgColor;
            int arrayIndex;
            byte colorIndex;

            for (int i = 0; i < bbmp.Textures.Count; i++)
            {
                bmpTexture = new Bitmap(bbmp.Textures[i].Width, bbmp.Textures[i].Height, PixelFormat.Format24bppRgb);
                for (int y = 0; y < bmpTexture.Height; y++)
                {
                    for (int x = 0; x < bmpTexture.Width; x++)
                    {
                        arrayIndex = y * bbmp.Textures[i].Width + x;
                        colorIndex = bbmp.Textures[i].Content[arrayIndex];
                        // Texture colours scale each palette channel by 4, e.g. 63 becomes 252; a
                        // stored value above 63 would exceed 255, and FromArgb throws on that.
                        imgColor = Color.FromArgb(0, palette.Palette[colorIndex][0] * 4, palette.Palette[colorIndex][1] * 4, palette.Palette[colorIndex][2] * 4);
                        bmpTexture.SetPixel(x, y, imgColor);
                    }
                }
                // Same numbering as the glyphs, but the _Texture_ marker keeps the two sets apart
                // for the import file masks.
                destination = outputDir + Path.GetFileNameWithoutExtension(inputFile) + "_Texture_" + (i + 1).ToString().PadLeft(bbmp.Textures.Count.ToString().Length, '0') + ".png";
                bmpTexture.Save(destination, ImageFormat.Png);
            }
        }

        private static void Import(string sourceFile, string importDir, string newFile)
        {
            // make sure directory should end with '\'
            if (importDir.EndsWith("\""))
            {
                importDir = importDir.Replace("\"", "");
            }
            if (!importDir.EndsWith("\\") && !importDir.EndsWith("/"))
            {
                importDir += "\\";
            }

            using (FileStream fs = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReaderBE br = new BinaryReaderBE(fs))
                {
                    FNTStruct font = new FNTStruct(br);
                    // When both sections exist, ImportFBMP runs first and changes the shared font
                    // object, so the file that ImportBBMP writes over it afterwards holds both the
                    // new glyphs and the new textures.
                    var bmp = (BMPStruct)font.StructsData.Find(x => x.type == FNTFormats.FBMP);
                    var bbmp = (BBMPStruct)font.StructsData.Find(x => x.type == FNTFormats.BBMP);

                    // there is source FNT file, and directory with images for it
                    if (bmp != null)
                    {
                        ImportFBMP(font, importDir, newFile);
                    }
                    if (bbmp != null)
                    {
                        ImportBBMP(font, importDir, newFile);
                    }

                    Console.WriteLine("Import complete!");
                }
            }
        }

        private static void ImportFBMP(FNTStruct font, string importDir, string newFile)
        {
            // Only top-level PNGs named like the export output are taken, and after sorting the
            // f-th file is paired by position with the f-th existing glyph.
            string[] files = Directory.GetFiles(importDir, "*_Index_*.png", SearchOption.TopDirectoryOnly);
            Array.Sort(files);
            Bitmap importFile;
            Color temp;

            var palette = (PaletteStruct)font.StructsData.Find(x => x.type == FNTFormats.BPAL);
            var bmp = (BMPStruct)font.StructsData.Find(x => x.type == FNTFormats.FBMP);
            List<BMPCharStruct> newChars = new List<BMPCharStruct>();
            BMPCharStruct temp_char;

            // Palette colours are built with alpha 255 because Color equality includes alpha and
            // opaque pixels from GetPixel carry alpha 255.
            List<Color> cs = new List<Color>();
            for (int i = 0; i < palette.Palette.Length; i++)
            {
                cs.Add(Color.FromArgb(255, palette.Palette[i][0], palette.Palette[i][1], palette.Palette[i][2]));
            }

            int res = -1;
            for (int f = 0; f < files.Length; f++)
            {
                importFile = new Bitmap(files[f]);

                temp_char = new BMPCharStruct();

                // Needs at least as many existing glyphs as files; the two unknown fields are
                // carried over while size and pixels come from the image.
                temp_char.Unknown0 = bmp.Chars[f].Unknown0;
                temp_char.Unknown1 = bmp.Chars[f].Unknown1;
                temp_char.Width = (short)importFile.Width;
                temp_char.Height = (short)importFile.Height;
                // One palette index per pixel, row-major as in the export.
                temp_char.Content = new byte[temp_char.Width * temp_char.Height];
                for (int y = 0; y < importFile.Height; y++)
                {
                    for (int x = 0; x < importFile.Width; x++)
                    {
                        // An exact palette match fits images produced by ExportChars; with
                        // duplicate palette colours, FindIndex returns the lowest index.
                        res = cs.FindIndex(col => col == importFile.GetPixel(x, y));
                        if (res == -1)
                        {
                            temp = importFile.GetPixel(x, y);
                            // Falls back to dividing each channel by 4, which matches colours
                            // scaled by 4, e.g. (252, 128, 4) is looked up as (63, 32, 1).
                            temp = Color.FromArgb(255, temp.R / 4, temp.G / 4, temp.B / 4);
                            res = cs.FindIndex(col => col == temp);
                            if (res == -1)
                            {
                                Console.WriteLine("Cannot find color (" + importFile.GetPixel(x, y).R + ", " + importFile.GetPixel(x, y).G + ", " + importFile.GetPixel(x, y).B + ") for " + f);
                            }
                        }

                        // An unmatched colour leaves res at -1, which the byte cast stores as 255.
                        temp_char.Content[y * importFile.Width + x] = (byte)res;
                    }
                }

                newChars.Add(temp_char);
            }

            // The glyph count becomes the file count, so glyphs past the last file are dropped.
            bmp.Chars = newChars;

            using (FileStream fs_new = new FileStream(newFile, FileMode.Create, FileAccess.Write))
            {
                using (BinaryWriterBE bw = new BinaryWriterBE(fs_new))
                {
                    // Sections go out in parsed order; RDAT, BMHD and FNHD keep their read bytes
                    // because the base Serialize does nothing.
                    for (int i = 0; i < font.StructsData.Count; i++)
                    {
                        if (font.StructsData[i].type == FNTFormats.BPAL)
                        {
                            font.StructsData[i] = palette;
                        }
                        else if (font.StructsData[i].type == FNTFormats.FBMP)
                        {
                            font.StructsData[i] = bmp;
                        }
                        else if (font.StructsData[i].type == FNTFormats.END)
                        {
                            // skip for now, we'll write this value afterwards
                            continue;
                        }

                        font.StructsData[i].Serialize();

                        // The tag and length go out big-endian through BinaryWriterBE, then the
                        // content bytes exactly as Serialize left them.
                        bw.Write((int)font.StructsData[i].type);
                        bw.Write(font.StructsData[i].dataLength);
                        bw.Write(font.StructsData[i].content);
                    }
                    // write END
                    bw.Write((int)FNTFormats.END);
                }
            }
        }

        private static void ImportBBMP(FNTStruct font, string importDir, string newFile)
        {
            // Textures are matched to files by sorted position, as in ImportFBMP.
            string[] files = Directory.GetFiles(importDir, "*_Texture_*.png", SearchOption.TopDirectoryOnly);
            Array.Sort(files);
            Bitmap importFile;
            Color temp;

            var palette = (PaletteStruct)font.StructsData.Find(x => x.type == FNTFormats.BPAL);
            var bbmp = (BBMPStruct)font.StructsData.Find(x => x.type == FNTFormats.BBMP);
            List<BBMPTextureStruct> newTextures = new List<BBMPTextureStruct>();
            BBMPTextureStruct temp_texture;

            List<Color> cs = new List<Color>();
            for (int i = 0; i < palette.Palette.Length; i++)
            {
                cs.Add(Color.FromArgb(255, palette.Palette[i][0], palette.Palette[i][1], palette.Palette[i][2]));
            }

            int res = -1;
            for (int f = 0; f < files.Length; f++)
            {
                importFile = new Bitmap(files[f]);

                temp_texture = new BBMPTextureStruct();

                // Type and Unknown come from the texture at the same position; size and pixels
                // come from the image.
                temp_texture.Type = bbmp.Textures[f].Type;
                temp_texture.Width = (short)importFile.Width;
                temp_texture.Height = (short)importFile.Height;
                temp_texture.Unknown = bbmp.Textures[f].Unknown;
                temp_texture.Content = new byte[temp_texture.Width * temp_texture.Height];
                for (int y = 0; y < importFile.Height; y++)
                {
                    for (int x = 0; x < importFile.Width; x++)
                    {
                        temp = importFile.GetPixel(x, y);
                        // The first test fits images from ExportTextures by comparing each channel
                        // with the palette value times 4, e.g. pixel (252, 0, 8) matches entry
                        // (63, 0, 2).
                        res = cs.FindIndex(col => col.R * 4 == temp.R && col.G * 4 == temp.G && col.B * 4 == temp.B);
                        if (res == -1)
                        {
                            // The fallback divides by 4 and compares with the raw entries, so an
                            // edited pixel (253, 1, 9) also maps to (63, 0, 2).
                            temp = Color.FromArgb(255, temp.R / 4, temp.G / 4, temp.B / 4);
                            res = cs.FindIndex(col => col == temp);
                            if (res == -1)
                            {
                                Console.WriteLine("Cannot find color (" + importFile.GetPixel(x, y).R + ", " + importFile.GetPixel(x, y).G + ", " + importFile.GetPixel(x, y).B + ") for " + f);
                            }
                        }

                        temp_texture.Content[y * importFile.Width + x] = (byte)res;
                    }
                }

                newTextures.Add(temp_texture);
            }

            // The texture count becomes the file count.
            bbmp.Textures = newTextures;

            using (FileStream fs_new = new FileStream(newFile, FileMode.Create, FileAccess.Write))
            {
                using (BinaryWriterBE bw = new BinaryWriterBE(fs_new))
                {
                    // Writes every section in order as in ImportFBMP, so glyph changes already
                    // made to this font object are included.
                    for (int i = 0; i < font.StructsData.Count; i++)
                    {
                        if (font.StructsData[i].type == FNTFormats.BPAL)
                        {
                            font.StructsData[i] = palette;
                        }
                        else if (font.StructsData[i].type == FNTFormats.BBMP)
                        {
                            font.StructsData[i] = bbmp;
                        }
                        else if (font.StructsData[i].type == FNTFormats.END)
                        {
                            // skip for now, we'll write this value afterwards
                            continue;
                        }

                        font.StructsData[i].Serialize();

                        bw.Write((int)font.StructsData[i].type);
                        bw.Write(font.StructsData[i].dataLength);
                        bw.Write(font.StructsData[i].content);
                    }
                    // write END
                    bw.Write((int)FNTFormats.END);
                }
            }
        }
    }
}
