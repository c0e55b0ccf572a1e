/*
 * One glyph of an FBMP section: four header fields followed by Width*Height palette indices. The
 * reading constructor decodes the header with BitConverter on raw bytes rather than the big-endian
 * overrides, so these fields are read in host byte order, the order that BMPStruct.Serialize
 * writes them in.
 */
using System;

namespace RedguardFNTImporter.src.Structs
{
    class BMPCharStruct
    {
        int unknown0;
        short unknown1;
        short width;
        short height;
        byte[] content;

        public BMPCharStruct() { }
        public BMPCharStruct(BinaryReaderBE data)
        {
            byte[] buffer = data.ReadBytes(4);
            Unknown0 = BitConverter.ToInt32(buffer, 0);

            buffer = data.ReadBytes(2);
            Unknown1 = BitConverter.ToInt16(buffer, 0);

            buffer = data.ReadBytes(2);
            Width = BitConverter.ToInt16(buffer, 0);

            buffer = data.ReadBytes(2);
            Height = BitConverter.ToInt16(buffer, 0);

            // Row-major pixel indices, e.g. a 6x10 glyph takes 60 bytes.
            Content = data.ReadBytes(Width * Height);
        }
        public int Unknown0 { get => unknown0; set => unknown0 = value; }
        public short Unknown1 { get => unknown1; set => unknown1 = value; }
        public short Width { get => width; set => width = value; }
        public short Height { get => height; set => height = value; }
        public byte[] Content { get => content; set => content = value; }
    }
}
