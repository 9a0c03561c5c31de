/*
 * Computes a 16-bit CRC of a whole byte array with polynomial 0x1021, zero initial value, no
 * reflection and no final XOR.
 */
namespace FirmwareUpdateBELMENIA100
{
    class CalculaCRC
    {

        public int CalculaCRC16(byte[] ConteudoBinCompleto)
        {

            CRC crc = new CRC();
            crc.setOrder(16);
            crc.setPolynom(0x1021);
            crc.setCrcinit(0x0000);
            crc.setCrcxor(0x0000);
            crc.setRefin(0);
            crc.setRefout(0);
            crc.setDirect(false);

            return (int)(crc.CalculaCRC(ConteudoBinCompleto));
        }
    }
}
