/*
 * Reads one texture frame as an 18-byte header (type, width and height as 16-bit values, then 12
 * unknown bytes) followed by one byte per pixel. The parameterless constructor leaves every field
 * unset.
 */
using System;

namespace RedguardFNTImporter.src.Structs
{
    class BBMPTextureStruct
    {
        short type;
        short width;
        short height;
        byte[] unknown;
        byte[] content;

        public BBMPTextureStruct() { }
        public BBMPTextureStruct(BinaryReaderBE data)
        {
            byte[] buffer = data.ReadBytes(2);
            // BitConverter uses the machine's byte order, so these fields are read little-endian
            // on usual hardware.
            Type = BitConverter.ToInt16(buffer, 0);

            buffer = data.ReadBytes(2);
            Width = BitConverter.ToInt16(buffer, 0);

            buffer = data.ReadBytes(2);
            Height = BitConverter.ToInt16(buffer, 0);

            Unknown = data.ReadBytes(12);

            // A 3×2 frame takes the next 6 bytes.
            Content = data.ReadBytes(Width * Height);
        }
        public short Type { get => type; set => type = value; }
        public short Width { get => width; set => width = value; }
        public short Height { get => height; set => height = value; }
        public byte[] Unknown { get => unknown; set => unknown = value; }
        public byte[] Content { get => content; set => content = value; }
    }
}
