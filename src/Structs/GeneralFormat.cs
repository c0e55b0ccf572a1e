/*
 * Base for a section: tag, byte length and raw bytes that Program writes out.
 */
namespace RedguardFNTImporter.src.Structs
{
    class GeneralFormat
    {
        public FNTFormats type;
        public int dataLength;
        public byte[] content;

        public virtual void Serialize()
        {

        }
    }
}
