/*
 * xUnit tests for the CRC-16 used on the firmware, the configurable CRC class, padding of the
 * memory image and XModem packet building. Most checks use the nine ASCII digits as input; packet
 * tests use 130 bytes, which fill one packet and spill two bytes into a second.
 */
using System.Linq;
using System.Text;
using Xunit;

namespace FirmwareUpdateBELMENIA100.Tests
{
    /// <summary>
    /// CRC do arquivo de firmware, configurações da classe CRC e pacotes XModem. Os valores
    /// esperados são valores de verificação publicados ou CRC-16/XMODEM calculados à parte.
    /// </summary>
    public class CRCTests
    {
        static readonly byte[] Verificacao = Encoding.ASCII.GetBytes("123456789");

        /// <summary>
        /// Os bytes 0, 1, ..., 129: um pacote inteiro e dois bytes do segundo.
        /// </summary>
        static byte[] Conteudo130()
        {
            return Enumerable.Range(0, 130).Select(i => (byte)i).ToArray();
        }

        [Fact]
        public void CalculaCRC16_DaOValorDeVerificacaoDoCRC16XModem()
        {
            Assert.Equal(0x31C3, new CalculaCRC().CalculaCRC16(Verificacao));
        }

        [Fact]
        public void CompletaArquivo_CompletaOUltimoPacoteCom1AEAMemoriaComFF()
        {
            byte[] Completo = new BELMENIA100().CompletaArquivo(Conteudo130());

            // 130 bytes leave 126 bytes of the second 128-byte packet, filled with 0x1A; from byte
            // 256 on, 0xFF fills up to 57344 bytes, 448 packets.
            Assert.Equal(57344, Completo.Length);
            Assert.Equal(Conteudo130(), Completo.Take(130).ToArray());
            Assert.All(Completo.Skip(130).Take(126), b => Assert.Equal((byte)0x1A, b));
            Assert.All(Completo.Skip(256), b => Assert.Equal((byte)0xFF, b));
        }

        [Fact]
        public void CalculaCRCArquivoEMemoriaTotal_DaOCRCDaMemoriaCompletaEmHexMaiusculo()
        {
            // CRC-16/XMODEM dos 130 bytes, 126 bytes 0x1A e 0xFF até 57344 bytes.
            Assert.Equal("490C", new BELMENIA100().CalculaCRCArquivoEMemoriaTotal(Conteudo130()));
        }

        [Fact]
        public void CalculaCRC_ModeloRefletidoComInitDiretoDaOCRC32()
        {
            CRC crc = new CRC();
            crc.setOrder(32);
            crc.setPolynom(0x04C11DB7);
            crc.setCrcinit(0xFFFFFFFF);
            crc.setCrcxor(0xFFFFFFFF);
            crc.setRefin(1);
            crc.setRefout(1);
            // Reflected input and output with the init applied directly give the CRC-32 result for
            // the check string.
            crc.setDirect(true);

            Assert.Equal(0xCBF43926UL, crc.CalculaCRC(Verificacao));
        }

        /// <summary>
        /// Same polynomial and init with no reflection: only the direct flag differs between cases,
        /// and it alone moves the result between 0xE5CC and 0x29B1.
        /// </summary>
        [Theory]
        [InlineData(false, 0xE5CCUL)]
        [InlineData(true, 0x29B1UL)]
        public void CalculaCRC_InitDiretoOuNaoDireto(bool Direto, ulong Esperado)
        {
            CRC crc = new CRC();
            crc.setOrder(16);
            crc.setPolynom(0x1021);
            crc.setCrcinit(0xFFFF);
            crc.setCrcxor(0x0000);
            crc.setRefin(0);
            crc.setRefout(0);
            crc.setDirect(Direto);

            Assert.Equal(Esperado, crc.CalculaCRC(Verificacao));
        }

        [Fact]
        public void setMontaPacotes_MontaPacotesXModemComNumeroDadosECRC()
        {
            BELMENIA100 Eletro = new BELMENIA100();
            Eletro.setMontaPacotes(Conteudo130());

            // Packets are padded only to a whole packet, not to 57344 bytes, so 130 bytes make 2
            // packets.
            Assert.Equal(2, Eletro.getQtdPacotes());
            byte[] Pacote1 = Eletro.getPacote(0);
            byte[] Pacote2 = Eletro.getPacote(1);
            Assert.Equal(133, Pacote1.Length);
            // Header 0x01, packet number starting at 1, then 255 minus the number (0xFE, then
            // 0xFD); the two CRC bytes sit at offsets 131 and 132.
            Assert.Equal(new byte[] { 0x01, 1, 0xFE }, Pacote1.Take(3).ToArray());
            Assert.Equal(Conteudo130().Take(128).ToArray(), Pacote1.Skip(3).Take(128).ToArray());
            Assert.Equal(new byte[] { 0xE8, 0x0A }, Pacote1.Skip(131).ToArray());
            Assert.Equal(new byte[] { 0x01, 2, 0xFD, 128, 129 }, Pacote2.Take(5).ToArray());
            // The second packet carries bytes 128 and 129, then the same 0x1A padding
            // CompletaArquivo uses.
            Assert.All(Pacote2.Skip(5).Take(126), b => Assert.Equal((byte)0x1A, b));
            Assert.Equal(new byte[] { 0x52, 0xB7 }, Pacote2.Skip(131).ToArray());
        }

        [Fact]
        public void setMontaPacotes_Pacote256RecebeONumeroZero()
        {
            BELMENIA100 Eletro = new BELMENIA100();
            Eletro.setMontaPacotes(new byte[256 * 128]);

            // Packet index 255 is number 256, which wraps to 0 in one byte, with complement 0xFF.
            Assert.Equal(new byte[] { 0x01, 0, 0xFF }, Eletro.getPacote(255).Take(3).ToArray());
        }
    }
}
