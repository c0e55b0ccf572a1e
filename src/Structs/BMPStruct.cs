/*
 * Holds the glyphs of an FBMP section. Parsing reads BMPCharStruct records until the section
 * length is consumed, and Serialize rebuilds content and dataLength from them. Each glyph is
 * written as Unknown0, Unknown1, Width, Height and pixels through a plain little-endian
 * BinaryWriter, the same field order and byte order that BMPCharStruct reads.
 */
using System.Collections.Generic;
using System.IO;

namespace RedguardFNTImporter.src.Structs
{
    class BMPStruct : GeneralFormat
    {
        List<BMPCharStruct> chars = new List<BMPCharStruct>();

        public BMPStruct() { }

        public BMPStruct(BinaryReaderBE data, int dataLength)
        {
            // The stream must sit just past the section's length field, so endPos marks the end of
            // the section.
            long endPos = data.BaseStream.Position + dataLength;

            while (endPos > data.BaseStream.Position)
            {
                chars.Add(new BMPCharStruct(data));
            }
        }

        public override void Serialize()
        {
            //Serialize data from Char
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bwTemp = new BinaryWriter(ms))
                {
                    for (int i = 0; i < Chars.Count; i++)
                    {
                        bwTemp.Write(Chars[i].Unknown0);
                        bwTemp.Write(Chars[i].Unknown1);
                        bwTemp.Write(Chars[i].Width);
                        bwTemp.Write(Chars[i].Height);
                        bwTemp.Write(Chars[i].Content);
                    }
                    // Each glyph adds 10 header bytes plus Width*Height, e.g. two 8x8 glyphs give
                    // 148.
                    content = ms.ToArray();
                    dataLength = content.Length;
                }
            }
        }

        internal List<BMPCharStruct> Chars { get => chars; set => chars = value; }
    }
}
