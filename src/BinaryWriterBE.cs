/*
 * Writes integers in big-endian order by taking BitConverter's host-order bytes, reversing them
 * and passing the array to the base Write(byte[]), so the reversal assumes a little-endian host.
 * Single bytes and byte arrays pass through unchanged. WriteNullString writes UTF-8 text and then
 * a zero byte, the layout BinaryReaderBE.ReadNullString reads back.
 */
using System;
using System.IO;
using System.Text;

namespace RedguardFNTImporter.src
{
    class BinaryWriterBE : BinaryWriter
    {
        public BinaryWriterBE(Stream stream) : base(stream)
        {

        }

        public override void Write(ulong value)
        {
            byte[] beData = BitConverter.GetBytes(value);
            Array.Reverse(beData);
            // The base byte-array overload writes the reversed bytes as they are, e.g. 256 as an
            // int goes out as 00 00 01 00.
            base.Write(beData);
        }

        public override void Write(long value)
        {
            byte[] beData = BitConverter.GetBytes(value);
            Array.Reverse(beData);
            base.Write(beData);
        }

        public override void Write(uint value)
        {
            byte[] beData = BitConverter.GetBytes(value);
            Array.Reverse(beData);
            base.Write(beData);
        }

        public override void Write(int value)
        {
            byte[] beData = BitConverter.GetBytes(value);
            Array.Reverse(beData);
            base.Write(beData);
        }

        public override void Write(ushort value)
        {
            byte[] beData = BitConverter.GetBytes(value);
            Array.Reverse(beData);
            base.Write(beData);
        }

        public override void Write(short value)
        {
            byte[] beData = BitConverter.GetBytes(value);
            Array.Reverse(beData);
            base.Write(beData);
        }

        public void WriteNullString(string text)
        {
            // Encoding.GetBytes throws on a null text; an empty text writes only the zero byte.
            Write(Encoding.UTF8.GetBytes(text));
            Write((byte)0);
        }
    }
}
