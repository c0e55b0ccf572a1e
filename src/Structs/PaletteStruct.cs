/*
 * Holds the 256 three-byte colour entries of a BPAL section, read in order and flattened by
 * Serialize into a 768-byte content buffer.
 */
namespace RedguardFNTImporter.src.Structs
{
    class PaletteStruct : GeneralFormat
    {
        /// <summary>
        /// Inner arrays stay null until the reading constructor fills them.
        /// </summary>
        byte[][] palette = new byte[256][];

        public PaletteStruct() { }

        public PaletteStruct(BinaryReaderBE data)
        {
            for (int i = 0; i < Palette.Length; i++)
            {
                Palette[i] = new byte[3];
                Palette[i][0] = data.ReadByte();
                Palette[i][1] = data.ReadByte();
                Palette[i][2] = data.ReadByte();
            }
        }

        public override void Serialize()
        {
            //Serialize data from Palette
            content = new byte[768];
            dataLength = content.Length;

            for(int i = 0; i < Palette.Length; i++)
            {
                // Entry i starts at offset 3i, e.g. entry 2 fills bytes 6 to 8.
                content[i * 3] = Palette[i][0];
                content[i * 3 + 1] = Palette[i][1];
                content[i * 3 + 2] = Palette[i][2];
            }
        }

        public byte[][] Palette { get => palette; set => palette = value; }
    }
}
