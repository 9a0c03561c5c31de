/*
 * xUnit tests for choosing and reading the Bin file, padding its version text, comparing versions,
 * and reading and updating the INI file. Each test builds its files in its own folder under the
 * temp path, recreated empty by PastaDeTeste, so results don't depend on earlier runs.
 */
using System.IO;
using System.Text;
using Xunit;

namespace FirmwareUpdateBELMENIA100.Tests
{
    /// <summary>
    /// Busca e leitura do arquivo Bin, comparação de versões e arquivo INI.
    /// </summary>
    public class ArquivoTests
    {
        /// <summary>
        /// Pasta vazia em Path.GetTempPath(). No Linux o path todo é lido pelo ArquivoBIN, então o
        /// nome não tem quatro dígitos hex seguidos, dígito-ponto-dígito nem nome de modelo.
        /// </summary>
        internal static string PastaDeTeste(string Nome)
        {
            string Pasta = Path.Combine(Path.GetTempPath(), Nome);
            // Deleting recursively removes files left by an earlier run, which would otherwise
            // join the search.
            if (Directory.Exists(Pasta))
                Directory.Delete(Pasta, true);
            Directory.CreateDirectory(Pasta);
            return Pasta;
        }

        [Fact]
        public void BuscaArquivoBin_EscolheAMaiorVersaoDoModeloEConteudoBinBytesLeOArquivo()
        {
            string Pasta = PastaDeTeste("firmwarebusca");
            // Decoys: a preview P4.10 (409); a 4.2 that pads to 04.02 (402) but would beat 4.10 in
            // a plain text comparison; another model; and a name with no version. Only the 4.10
            // file must be picked.
            foreach (string Nome in new[] { "Wincardio_P4.10_0000.Bin", "Wincardio_4.2_0000.Bin", "ErgoPC_9.9_0000.Bin", "Wincardio_sem_versao.Bin" })
                File.WriteAllBytes(Path.Combine(Pasta, Nome), new byte[1]);
            byte[] Conteudo = Encoding.ASCII.GetBytes("123456789");
            string Esperado = Path.Combine(Pasta, "Wincardio_4.10_68BA.Bin");
            // The CRC field 68BA in the name matches the content's padded CRC, so this file would
            // pass the check in AtualizaFirmware.
            File.WriteAllBytes(Esperado, Conteudo);

            ArquivoBIN Arquivo = new ArquivoBIN();
            string Encontrado = Arquivo.BuscaArquivoBin(Pasta, "Wincardio");

            Assert.Equal(Esperado, Encontrado);
            // Aberto por outro leitor, o arquivo não aceita escrita, como um arquivo somente leitura.
            using (File.OpenRead(Encontrado))
                Assert.Equal(Conteudo, Arquivo.ConteudoBinBytes(Encontrado));
            // Size is the raw file length, 9 bytes, not the 57344-byte padded image.
            Assert.Equal(9, Arquivo.getSizeConteudoBin());
            Assert.Equal("04.10", Arquivo.getVersaoArquivoBin());
            Assert.Equal("68BA", Arquivo.getCRCArqivoBin());
            Assert.Equal("Wincardio", Arquivo.getModeloDoBin());
            // 68BA: CRC-16/XMODEM de "123456789" completado até 57344 bytes, calculado à parte.
            Assert.Equal("68BA", new BELMENIA100().CalculaCRCArquivoEMemoriaTotal(Conteudo));
        }

        [Fact]
        public void BuscaArquivoBin_PastaInexistenteDaNull()
        {
            // A missing folder gives null rather than an exception, which AtualizaFirmware reports
            // as no firmware file.
            Assert.Null(new ArquivoBIN().BuscaArquivoBin(Path.Combine(Path.GetTempPath(), "pastainexistente"), "Wincardio"));
        }

        /// <summary>
        /// The minor part is padded to two digits; the major part gets a leading zero only without
        /// the P prefix.
        /// </summary>
        [Theory]
        [InlineData("Elite_4.1_0000.Bin", "04.01")]
        [InlineData("Elite_P4.1_0000.Bin", "P4.01")]
        [InlineData("Elite_10.1_0000.Bin", "10.01")]
        [InlineData("Elite_P10.1_0000.Bin", "P10.01")]
        public void getVersaoArquivoBin_CompletaAVersaoComZeros(string Nome, string Versao)
        {
            // Every inline case reuses this folder name, and PastaDeTeste recreates it empty each
            // time.
            string Arquivo = Path.Combine(PastaDeTeste("firmwareversao"), Nome);
            File.WriteAllBytes(Arquivo, new byte[1]);

            ArquivoBIN ArquivoBin = new ArquivoBIN();
            ArquivoBin.ConteudoBinBytes(Arquivo);

            Assert.Equal(Versao, ArquivoBin.getVersaoArquivoBin());
        }

        [Fact]
        public void NumVersaoEmInt_PreviewFicaUmAbaixoDaVersaoFinal()
        {
            BELMENIA100 Eletro = new BELMENIA100();

            Assert.Equal(410, Eletro.NumVersaoEmInt("04.10"));
            // One less for the P prefix is why AtualizaFirmware treats a preview as older than its
            // release.
            Assert.Equal(409, Eletro.NumVersaoEmInt("P4.10"));
        }

        [Fact]
        public void ArquivoINI_LeAPortaEOIndicadorEMarcaComoAtualizado()
        {
            string Ini = Path.Combine(PastaDeTeste("firmwareini"), "eletro.ini");
            File.WriteAllLines(Ini, new[] { "[Eletro]", "PortaEletro=COM7", "AtualizaFW=1", "Outra=abc" });
            ArquivoINI ArquivoIni = new ArquivoINI();

            Assert.Equal("COM7", ArquivoIni.PortaSerialINI(Ini));
            Assert.Equal("1", ArquivoIni.AtualizaFWINI(Ini));
            ArquivoIni.setAtualizaFWINI(Ini);
            // Only the AtualizaFW value changes to 0; the other lines and their order are kept.
            Assert.Equal(new[] { "[Eletro]", "PortaEletro=COM7", "AtualizaFW=0", "Outra=abc" }, File.ReadAllLines(Ini));
        }

        [Fact]
        public void ArquivoINI_NumeroSemArquivoViraPortaEIndicadorAusenteDaZero()
        {
            string Ini = Path.Combine(PastaDeTeste("firmwareinisemindicador"), "eletro.ini");
            File.WriteAllLines(Ini, new[] { "PortaEletro=COM3" });
            ArquivoINI ArquivoIni = new ArquivoINI();

            // An argument that isn't a file is taken as a port number. A missing AtualizaFW key
            // reads as "0", so the form won't start an update by itself.
            Assert.Equal("COM7:", ArquivoIni.PortaSerialINI("7"));
            Assert.Equal("0", ArquivoIni.AtualizaFWINI(Ini));
        }
    }
}
