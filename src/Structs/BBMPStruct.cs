/*
 * Holds the textures of a BBMP section. Parsing reads textures one after another until the
 * section's byte length is used up, and Serialize packs them back into content and dataLength.
 * Fields are written with a plain BinaryWriter, so they are little-endian, while the section
 * headers around them are big-endian.
 */
using System.Collections.Generic;
using System.IO;

namespace RedguardFNTImporter.src.Structs
{
    class BBMPStruct : GeneralFormat
    {
        List<BBMPTextureStruct> textures = new List<BBMPTextureStruct>();

        public BBMPStruct() { }

        public BBMPStruct(BinaryReaderBE data, int dataLength)
        {
            long endPos = data.BaseStream.Position + dataLength;

            // Each texture reads its own size from the data, so the count follows from the bytes
            // and not from a stored total.
            while (endPos > data.BaseStream.Position)
            {
                Textures.Add(new BBMPTextureStruct(data));
            }
        }

        public override void Serialize()
        {
            //Serialize data from Textures
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bwTemp = new BinaryWriter(ms))
                {
                    for (int i = 0; i < Textures.Count; i++)
                    {
                        bwTemp.Write(Textures[i].Type);
                        bwTemp.Write(Textures[i].Width);
                        bwTemp.Write(Textures[i].Height);
                        bwTemp.Write(Textures[i].Unknown);
                        bwTemp.Write(Textures[i].Content);
                    }
                    // Content and dataLength are set together, and Program writes both after
                    // calling Serialize.
                    content = ms.ToArray();
                    dataLength = content.Length;
                }
            }
        }

        internal List<BBMPTextureStruct> Textures { get => textures; set => textures = value; }
    }
}
