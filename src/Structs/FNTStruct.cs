/*
 * Parses a whole FNT file as a sequence of sections, each a big-endian 32-bit tag followed by a
 * big-endian 32-bit length. RDAT, BMHD and FNHD keep their bytes raw in a GeneralFormat, while
 * BPAL, FBMP and BBMP become typed objects. Reading stops at the END tag, which is not stored, and
 * an unrecognized tag throws.
 */
using System;
using System.Collections.Generic;

namespace RedguardFNTImporter.src.Structs
{
    class FNTStruct
    {
        List<GeneralFormat> structsData = new List<GeneralFormat>();

        public FNTStruct() { }

        public FNTStruct(BinaryReaderBE data)
        {
            FNTFormats nextNode = (FNTFormats)data.ReadInt32();
            while (nextNode != FNTFormats.END)
            {
                int length;
                GeneralFormat genFormat = new GeneralFormat();

                switch (nextNode)
                {
                    case FNTFormats.RDAT:
                    case FNTFormats.BMHD:
                    case FNTFormats.FNHD:
                        genFormat.dataLength = data.ReadInt32();
                        // Raw sections keep exactly the length given in the file, so they are
                        // written back unchanged.
                        genFormat.content = data.ReadBytes(genFormat.dataLength);
                        break;

                    case FNTFormats.BPAL:
                        length = data.ReadInt32();
                        genFormat.dataLength = length;
                        // PaletteStruct reads a fixed 256 three-byte entries (768 bytes) without
                        // using length; its dataLength is set later by Serialize.
                        genFormat = new PaletteStruct(data);
                        break;

                    case FNTFormats.FBMP:
                        length = data.ReadInt32();
                        genFormat.dataLength = length;
                        // The section length bounds the glyph loop, and the new object replaces
                        // genFormat, so its dataLength is filled only by Serialize.
                        genFormat = new BMPStruct(data, length);
                        break;

                    case FNTFormats.BBMP:
                        length = data.ReadInt32();
                        genFormat.dataLength = length;
                        genFormat = new BBMPStruct(data, length);
                        break;

                    case FNTFormats.END:
                        break;

                    default:
                        throw new Exception("Unknown format");
                }
                // The typed constructors leave type unset, and Program finds sections by this
                // value.
                genFormat.type = nextNode;
                // Reading the next tag here ends the loop as soon as END follows a section.
                nextNode = (FNTFormats)data.ReadInt32();

                StructsData.Add(genFormat);
            }
        }

        public List<GeneralFormat> StructsData { get => structsData; set => structsData = value; }
    }
}
