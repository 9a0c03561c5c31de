/*
 * Windows form that reads the device's identity, picks and checks the firmware Bin file for its
 * model, and sends it in XModem packets only when it is newer. The constructor fills the port list
 * and preselects a port from the command-line argument. The Shown handler and the button both call
 * AtualizaFirmware. The three helper objects are created once per form and reused on every run.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace FirmwareUpdateBELMENIA100
{
    public partial class FirmwareUpgrade : Form
    {
        /// <summary>
        /// Logger named after this class; its output comes from the assembly's XmlConfigurator
        /// attribute.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        BELMENIA100 Eletro = new BELMENIA100();
        /// <summary>
        /// Keeps state from the last ConteudoBinBytes call; the name, version and CRC getters used
        /// below read that state, so they must run after it.
        /// </summary>
        ArquivoBIN ArquivoBin = new ArquivoBIN();
        ArquivoINI ArquivoIni = new ArquivoINI();

        /// <summary>
        /// Argumento opcional do programa: path do arquivo INI ou número da porta serial
        /// </summary>
        string Argumento;

        public FirmwareUpgrade()
        {
            InitializeComponent();

            try
            {
                cbPorta.Items.AddRange(Eletro.GetAllPorts());
            }
            catch (Exception ex)
            {
                Log.Error("Erro ao listar as portas seriais, Exception: " + ex);
            }
            // Bluetooth names follow the serial ports in the list; this call sits outside the try
            // above, so its exceptions are not caught here.
            cbPorta.Items.AddRange(new GetBluetooth().getDeviceNamesBluetooth());

            string[] Argumentos = Environment.GetCommandLineArgs();
            if (Argumentos.Length > 1)
            {
                Argumento = Argumentos[1];
                // The argument may be an INI path or a bare port number: the tests show an INI
                // with PortaEletro=COM7 gives "COM7", and "7" gives "COM7:".
                cbPorta.Text = ArquivoIni.PortaSerialINI(Argumento);
            }
        }

        private void FirmwareUpgrade_Shown(object sender, EventArgs e)
        {
            // Runs only for an existing INI whose AtualizaFW is "1"; with no argument Argumento is
            // null and File.Exists returns false. Shown fires after first display, so the window
            // is visible during the update.
            if (File.Exists(Argumento) && ArquivoIni.AtualizaFWINI(Argumento) == "1")
                AtualizaFirmware();
        }

        private void btAtualizar_Click(object sender, EventArgs e)
        {
            AtualizaFirmware();
        }

        /// <summary>
        /// Metodo que identifica o eletro, busca o arquivo Bin do seu modelo e, se for mais novo,
        /// envia o firmware em pacotes XModem
        /// </summary>
        private void AtualizaFirmware()
        {
            try
            {
                // Um eletro em modo de bootloader é reiniciado e tem a porta fechada; a próxima tentativa a reabre.
                char retorno = Eletro.IniciaComunicacaoBELMENIA100(cbPorta.Text);
                // Allows at most two more tries, three in all, and only while the answer is 'f';
                // 'x' and 'n' stop at once below.
                for (int Tentativa = 1; Tentativa < 3 && retorno == 'f'; Tentativa++)
                {
                    Eletro.FinalizaComunicacaoBELMENIA100();
                    retorno = Eletro.IniciaComunicacaoBELMENIA100(cbPorta.Text);
                }
                if (retorno == 'x')
                    throw new InvalidOperationException("A porta " + cbPorta.Text + " não existe.");
                if (retorno == 'n')
                    throw new InvalidOperationException("O acesso à porta " + cbPorta.Text + " foi negado.");
                if (retorno == 'f')
                    throw new InvalidOperationException("Sem comunicação com o eletro.");

                lbNumeroSerie.Text = "Número de série: " + Eletro.getNSdoEletro();
                lbModelo.Text = "Modelo: " + Eletro.getModeloWMEBT100();
                lbVersaoFW.Text = "Versão do firmware: " + Eletro.getVersaoFW();

                if (Eletro.VerificaSeEletroEmBurnin())
                    throw new InvalidOperationException("O eletro está em burn-in, o firmware não será atualizado.");

                string FullNameArquivoBin = ArquivoBin.BuscaArquivoBin(Path.Combine(Application.StartupPath, "Bin"), Eletro.getModeloWMEBT100());
                if (FullNameArquivoBin == null)
                    throw new InvalidOperationException("Nenhum arquivo de firmware encontrado para o modelo " + Eletro.getModeloWMEBT100() + ".");

                byte[] ConteudoBin = ArquivoBin.ConteudoBinBytes(FullNameArquivoBin);
                // The CRC of the file padded to the full memory image must equal the CRC taken
                // from the file name; case is ignored since the computed value is uppercase hex.
                if (!string.Equals(Eletro.CalculaCRCArquivoEMemoriaTotal(ConteudoBin), ArquivoBin.getCRCArqivoBin(), StringComparison.OrdinalIgnoreCase))
                    throw new InvalidOperationException("O arquivo " + ArquivoBin.getNomeDoArquivo() + " está danificado.");
                lbArquivo.Text = "Arquivo: " + ArquivoBin.getNomeDoArquivo() + ", versão " + ArquivoBin.getVersaoArquivoBin();

                // A preview counts one below its release, so a P4.10 file (409) does not replace a
                // device at 04.10 (410); an equal version is not resent either.
                if (Eletro.NumVersaoEmInt(ArquivoBin.getVersaoArquivoBin()) <= Eletro.NumVersaoEmInt(Eletro.getVersaoFW()))
                {
                    // Marking the INI here too (AtualizaFW=0) keeps a later start with the same
                    // INI from trying again.
                    if (File.Exists(Argumento))
                        ArquivoIni.setAtualizaFWINI(Argumento);
                    MessageBox.Show("O firmware do eletro já está atualizado.", "Atualização de Firmware");
                    return;
                }

                if (Eletro.IniciaBootloader() == null)
                    throw new InvalidOperationException("O eletro não entrou em modo de bootloader.");
                Eletro.setMontaPacotes(ConteudoBin);
                // The bar counts packets: after packet i is confirmed it shows i + 1, reaching
                // Maximum with the last one.
                pbPacotes.Maximum = Eletro.getQtdPacotes();
                pbPacotes.Value = 0;
                for (int i = 0; i < Eletro.getQtdPacotes(); i++)
                {
                    // Um pacote sem ACK é reenviado, até 10 envios.
                    int Envios = 0;
                    do
                    {
                        if (++Envios > 10)
                            throw new InvalidOperationException("O eletro não confirmou o pacote " + (i + 1) + ".");
                        // Each packet is 133 bytes: header, number, complement, 128 data bytes and
                        // a two-byte CRC.
                        Eletro.EnviaDados(Eletro.getPacote(i), 0, 133);
                    } while (!Eletro.RespostaAckOuNack());
                    pbPacotes.Value = i + 1;
                    // The loop runs on the UI thread, so Refresh repaints the bar between packets.
                    pbPacotes.Refresh();
                }
                Eletro.EnviaComando((char)0x04); // EOT: fim da transmissão XModem
                Eletro.RespostaAckOuNack();

                Eletro.ReinicaEletro();
                if (File.Exists(Argumento))
                    ArquivoIni.setAtualizaFWINI(Argumento);
                MessageBox.Show("Firmware atualizado para a versão " + ArquivoBin.getVersaoArquivoBin() + ".", "Atualização de Firmware");
            }
            catch (Exception ex)
            {
                Log.Error("Erro na atualização do firmware, Exception: " + ex);
                MessageBox.Show("Erro: " + ex.Message, "Atualização de Firmware");
            }
            finally
            {
                // Runs on every exit, including the early return for an up-to-date device and any
                // thrown error.
                Eletro.FinalizaComunicacaoBELMENIA100();
            }
        }
    }
}
