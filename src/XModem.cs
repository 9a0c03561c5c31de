/*
 * Builds one 133-byte packet made of SOH, the packet number and its complement, 128 data bytes,
 * and the CRC with its high byte first. Errors are shown in a message box and the packet is still
 * returned.
 */
using System;

namespace FirmwareUpdateBELMENIA100
{
    class XModem
    {

        public byte[] sendXModem(int NumPacote, byte[] Dados)
        {
            //Instanciando classe CRC
            CRC xmodem = new CRC();

            //Setando variáveis do CRC
            xmodem.setOrder(16);
            xmodem.setPolynom(0x1021);
            xmodem.setCrcinit(0x0000);
            xmodem.setCrcxor(0x0000);
            xmodem.setRefin(0);
            xmodem.setRefout(0);
            xmodem.setDirect(false);

            //Variáveis de pacote
            byte[] pacote = new byte[133];

            //Remetente envia SOH in cada mensagem (início de cada pacote)
            pacote[0] = 0x01;

            try
            {
                // Values above 255 leave bytes 1 and 2 at 0, and a negative value makes
                // Convert.ToByte throw. Packet 3 gives 0x03 and 0xFC.
                if (NumPacote <= 255)
                {
                    pacote[1] = Convert.ToByte(NumPacote);
                    pacote[2] = (byte)~(Convert.ToByte(NumPacote));
                }
                else
                {
                    throw new InvalidOperationException("Número do pacote");
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Erro: " + ex.Message, "Atenção XModem");
            }

            int i;

            try
            {
                // If Dados is shorter than 128 bytes, the copy stops at its end and the rest stays
                // zero.
                for (i = 0; i < 128; i++)
                {

                    pacote[i + 3] = Dados[i];
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Erro: nos dados do pacote" + ex.Message, "Atenção XModem");
            }

            ulong i_CRC;

            // The CRC covers all of Dados, so it describes the payload only when exactly 128 bytes
            // are passed.
            i_CRC = xmodem.CalculaCRC(Dados);

            pacote[131] = (byte)(i_CRC >> 8);
            pacote[132] = (byte)(i_CRC);

            return pacote;
        }
    }
}
