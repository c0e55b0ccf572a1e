/*
 * Reads big-endian integers by taking the raw bytes with ReadBytes, reversing them and decoding
 * them with BitConverter, which works in the host's byte order, so the reversal assumes a
 * little-endian host. Single bytes and byte arrays use the base reader unchanged. It also reads
 * zero-terminated UTF-8 strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RedguardFNTImporter.src
{
    class BinaryReaderBE : BinaryReader
    {
        public BinaryReaderBE(Stream stream)
          : base(stream)
        {
        }

        public override int ReadInt32()
        {
            byte[] beData = ReadBytes(4);
            // Reversing turns big-endian order into host order, e.g. bytes 00 00 01 00 become 256.
            Array.Reverse(beData);
            return BitConverter.ToInt32(beData, 0);
        }

        public override short ReadInt16()
        {
            byte[] beData = ReadBytes(2);
            Array.Reverse(beData);
            return BitConverter.ToInt16(beData, 0);
        }

        public override ushort ReadUInt16()
        {
            byte[] beData = ReadBytes(2);
            Array.Reverse(beData);
            return BitConverter.ToUInt16(beData, 0);
        }

        public override long ReadInt64()
        {
            byte[] beData = ReadBytes(8);
            Array.Reverse(beData);
            return BitConverter.ToInt64(beData, 0);
        }

        public override uint ReadUInt32()
        {
            byte[] beData = ReadBytes(4);
            Array.Reverse(beData);
            return BitConverter.ToUInt32(beData, 0);
        }

        public string ReadNullString()
        {
            byte node;
            List<byte> list = new List<byte>();
            // Consumes the terminating zero byte but leaves it out of the text; with no zero
            // before the end of the stream, ReadByte throws.
            while ((node = ReadByte()) != 0)
            {
                list.Add(node);
            }
            return Encoding.UTF8.GetString(list.ToArray());
        }
    }
}
