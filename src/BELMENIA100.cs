using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;

namespace FirmwareUpdateBELMENIA100
{
    class BELMENIA100
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The port opens with 115200 baud, 8 data bits, no parity, 1 stop bit and no handshake.
        /// Parity, StopBits and Handshake are parsed by enum name, ignoring case.
        /// </summary>
        private SerialPort TSerialPort = new SerialPort();
        string BaudRateSerial = "115200";
        string DataBitsSerial = "8";
        string ParitySerial = "none";
        string StopBitsSerial = "1";
        string HandshakeSerial = "none";


        /// <summary>
        /// Each entry is one ReadExisting chunk, so a single reply from the device can be spread
        /// over several entries. Readers append the entries until they have the length they expect.
        /// </summary>
        Queue<string> Buffer = new Queue<string>();

        string NumeroDeSerieBELMENIA100 = "";
        string VersaoFWMEBT100 = "";
        string ModeloWMEBT100 = "";

        /*As variaveis tStartMS e tStopMs serve de auxilio para a função Delay*/
        long tStartMs;
        long tStopMS;

        /// <summary>
        /// One row per 133-byte packet built by setMontaPacotes. It stays unset until that method
        /// has run.
        /// </summary>
        byte[,] ConteudoBinPacotes128;

        /// <summary>
        /// Metodo que configura a porta  serial
        /// </summary>
        /// <param name="BaudRate">Baudrate</param>
        /// <param name="DataBits">Data Bits</param>
        /// <param name="Parity">Parity</param>
        /// <param name="StopBits">Stop bits</param>
        /// <param name="Handshake">Handshake</param>
        public void ConfigPortSerial(string BaudRate, string DataBits, string Parity, string StopBits, string Handshake)
        {
            BaudRateSerial = BaudRate;
            DataBitsSerial = DataBits;
            ParitySerial = Parity;
            StopBitsSerial = StopBits;
            HandshakeSerial = Handshake;
        }

        /// <summary>
        /// Metodo que fazer abrir a porta serial
        /// </summary>
        /// <param name="PortName">Porta Serial que deseja abrir</param>
        public void AbrirSerial(string PortName)
        {
            try
            {
                // The null check is not done here. A null name fails later, in the PortName
                // setter.
                if (PortName == "")
                    throw new InvalidOperationException("Selecione uma Porta");

                TSerialPort.PortName = PortName;
                TSerialPort.BaudRate = Convert.ToInt32(BaudRateSerial);
                TSerialPort.DataBits = Int32.Parse(DataBitsSerial);
                TSerialPort.Parity = (Parity)Enum.Parse(typeof(Parity), ParitySerial, true);
                TSerialPort.StopBits = (StopBits)Enum.Parse(typeof(StopBits), StopBitsSerial, true);
                TSerialPort.Handshake = (Handshake)Enum.Parse(typeof(Handshake), HandshakeSerial, true);

                // Detached first, so opening the port again leaves a single handler.
                TSerialPort.DataReceived -= new SerialDataReceivedEventHandler(TSerialPort_DataReceived);
                TSerialPort.DataReceived += new SerialDataReceivedEventHandler(TSerialPort_DataReceived);
                TSerialPort.WriteTimeout = 200;
                TSerialPort.Open();
            }
            catch (Exception ex)
            {
                // Every failure, including an access-denied error, is rethrown with the original
                // exception as InnerException. IniciaComunicacaoBELMENIA100 checks its type.
                throw new InvalidOperationException("Erro Serial: " + ex, ex);
            }
        }

        /// <summary>
        /// Metodo que faz a leitura dos Dados presente no buffer da serial
        /// </summary>
        /// <returns>Fila de Dados presente em buffer</returns>
        public Queue<string> LerDadosSerial()
        {
            // Returns null on an empty queue. Callers check ExisteDadosBuffer first so that
            // Dequeue is never called on null.
            if (Buffer.Count() != 0)
                return Buffer;

            return null;
        }

        #region Funcao bufer Dados serial
        public bool ExisteDadosBuffer()
        {
            if (Buffer.Count() == 0)
                return false;

            return true;
        }

        /// <summary>
        /// SerialPort raises this event on its own thread, not the UI thread, so Buffer is only
        /// changed under lock.
        /// </summary>
        private void TSerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            string indata = ((SerialPort)sender).ReadExisting();

            lock (Buffer)
                Buffer.Enqueue(indata);
        }
        #endregion

        #region Funcoes da serial
        /// <summary>
        /// Metodo que faz o parse dos Dados formatando para o padrao de CR e LF
        /// </summary>
        /// <param name="data">Dados que necessita que seja dado o parse</param>
        /// <returns>Dados deixa de padrao CR LF</returns>
        public string TrataString(string data)
        {
            // Removes every CR and LF, not just the trailing ones. "uReadyC" can then match a
            // reply that has line breaks inside it.
            return data.Replace("\n", "").Replace("\r", "");
        }

        /// <summary>
        /// Metodo que realiza a limpeza do buffer Serial
        /// </summary>
        public void ClearBuffer()
        {
            lock (Buffer)
                Buffer.Clear();
        }

        /// <summary>
        /// Metodo que fecha a porta serial
        /// </summary>
        public void ClosePorta()
        {
            try
            {
                TSerialPort.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erro ao fechar a Porta Serial, " + ex.Message, "Porta Serial");
            }
        }

        /// <summary>
        /// Metodo que verifica se a porta serial foi aberta
        /// </summary>
        /// <returns>True, porta aberta. False, porta fechada</returns>
        public bool VerificaSePortaAberta()
        {
            return TSerialPort.IsOpen;
        }

        /// <summary>
        /// Metodo que verifica se a Porta Serial existe
        /// </summary>
        /// <param name="PortaSerial">Porta Serial a ser verificada</param>
        /// <returns>True, Porta existe no PC.</returns>
        /// <returns>False, Porta não existe no PC.</returns>
        public bool VerificaSePortaSerialExiste(string PortaSerial)
        {
            bool PortaExisti = false;
            foreach (string Porta in this.GetAllPorts())
                if (Porta == PortaSerial)
                    PortaExisti = true;

            return PortaExisti;
        }

        /// <summary>
        /// Fornece todas as porta serial no PC em ordem crescente
        /// </summary>
        /// <returns>string[] com todas as portas</returns>
        public string[] GetAllPorts()
        {
            // Port names are sorted by their number and not by text, so COM10 comes after COM3.
            // Each name must be "COM" followed by a number, or Convert.ToInt16 throws.
            string[] Porta = System.IO.Ports.SerialPort.GetPortNames();
            int N_Portas = Porta.Length;
            int[] iPorta = new int[N_Portas];
            int[] iPortaOrd = new int[N_Portas];
            string[] Portas = new string[N_Portas];

            int i, j;
            int k = 0;
            for (i = 0; i < N_Portas; i++)
                iPorta[i] = Convert.ToInt16(Porta[i].Remove(0, 3));

            // Counting sort: k walks up from 0, and each port whose number equals k goes to the
            // next slot. Ports with the same number are all kept. The loop ends once every port
            // has a slot, so it runs about as many times as the largest port number.
            i = 0;
            while (i < N_Portas)
            {
                for (j = 0; j < N_Portas; )
                {
                    if (iPorta[j] == k)
                    {
                        iPortaOrd[i] = iPorta[j];
                        j++;
                        i++;
                    }
                    else
                        j++;
                }
                k++;
            }
            for (i = 0; i < N_Portas; i++)
                Portas[i] = Convert.ToString(iPortaOrd[i]).Insert(0, "COM");

            return Portas;
        }

        /// <summary>
        /// Metodo que envia caracter para o Eletro
        /// </summary>
        /// <param name="comando">Caracter a ser enviado</param>
        public void EnviaComando(char comando)
        {
            try
            {
                // WriteTimeout is 200 ms. A write that blocks longer is rethrown as
                // InvalidOperationException.
                TSerialPort.Write(Convert.ToString(comando));
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Timeout ao Enviar dados!!!" + ex);
            }
        }

        /// <summary>
        /// Metodo que realiza o envio de um pacote de dados para o eletro
        /// </summary>
        /// <param name="Dados">Dados a ser enviado</param>
        public void EnviaDados(byte[] Dados, int offset, int cont)
        {
            try
            {
                TSerialPort.Write(Dados, offset, cont);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Falha ao enviar dados, " + ex.Message);
            }
        }
        #endregion

        #region Funcoes Principais da serial

        /// <summary>
        /// Metodo que converte a versão do firmware em um número inteiro
        /// </summary>
        /// <param name="sVersao">Versão do arquivo</param>
        /// <returns>Versão em Int32</returns>
        public int NumVersaoEmInt(string sVersao)
        {
            // "P" marks a preview build, which ranks one step below the release of the same
            // number. For example, "04.10" gives 410 and "P4.10" gives 409. The digits must fit in
            // Int16, or the conversion throws.
            Int32 RetornoVersao = (Convert.ToInt16(sVersao.Replace("P", "").Replace(".", "")));

            if (sVersao.Contains("P"))
                RetornoVersao--;

            return RetornoVersao;
        }

        /// <summary>
        /// Metodo que faz incremento para função Delay
        /// </summary>
        /// <returns></returns>
        public static long GetCurrentMilli()
        {
            // Environment.TickCount is an int in milliseconds that wraps about every 24.9 days.
            // This widens it to long.
            return Environment.TickCount & long.MaxValue;
        }

        /// <summary>
        /// Metodo que é utilizado gera um intervalo e tempo
        /// </summary>
        /// <param name="Valor">Valor a ser esperado</param>
        public void Delay(int Valor)
        {
            tStartMs = GetCurrentMilli();
            while (tStopMS - tStartMs < Valor)
            {
                tStopMS = GetCurrentMilli();
            }
        }

        /// <summary>
        /// Metodo que realiza a verificação da comunicação entre app e o eletro
        /// </summary>
        /// <returns>True, tem comunicação pois recebeu três caracteres 'i' do eletro.
        /// False, não há comunicação, pois não recebeu os três caracteres 'i' do eletro.</returns>
        private bool VerificaComunicacaoDoBELMENIA100()
        {
            Log.Info("Verifica Comunicação");

            string retorno = ""; // Variável que recebe retorno do eletro

            string Estado = "EnviarI";

            bool LoopVerificaComunicacao = true;

            int SolicitaçãoDeCaracter_i = 0;
            int CaracterIRecebido = 0;

            ClearBuffer();

            while (LoopVerificaComunicacao)
            {
                try
                {
                    if (Estado == "EnviarI")
                    {
                        EnviaComando('I');
                        SolicitaçãoDeCaracter_i++;
                        Estado = "RecebeDados";
                        tStartMs = GetCurrentMilli();
                    }
                    else if (Estado == "RecebeDados")
                    {
                        if (ExisteDadosBuffer())
                        {
                            lock (Buffer)
                                retorno = LerDadosSerial().Dequeue();

                            if (retorno.Contains("i") || retorno.Contains("n"))
                            {                              
                                CaracterIRecebido++;
                                Estado = "EnviarI";
                            }

                            // A reply containing 'I' means the device is in bootloader mode. It is
                            // sent 'r', the port is closed, and false is returned, so the caller
                            // has to reopen the port.
                            if (retorno.Contains("I"))
                            {
                                Log.Info("Eletro em modo de bootloader");
                                EnviaComando('r');
                                Delay(500);
                                ClosePorta();
                                Delay(500);
                                Estado = "Sair";
                                return false;
                            }
                            // Any received data restarts the 200 ms window. Only silence is
                            // measured.
                            tStartMs = GetCurrentMilli();
                        }
                        else
                            tStopMS = GetCurrentMilli();

                        if (CaracterIRecebido >= 3)
                            Estado = "Sair";

                        if ((tStopMS - tStartMs) > 200)
                            Estado = "EnviarI";

                        if (SolicitaçãoDeCaracter_i > 20)
                            Estado = "Sair";
                    }
                    else if (Estado == "Sair")
                        LoopVerificaComunicacao = false;
                }
                catch (Exception ex)
                {
                    Log.Error("Erro ao Verifica a Comunicacao, Exception: " + ex);
                    return false;
                }

            }
            Log.Info("Numero De Solicitacoes de 'i': " + SolicitaçãoDeCaracter_i + 
                    ", Numero De 'i' Recebido: " + CaracterIRecebido + 
                    ", Dados recebidos da Serial: " + retorno);
            if (CaracterIRecebido >= 3)
                return true;

            return false;
        }

        /// <summary>
        /// Metodo que realiza a verificação da comunicação entre app e o eletro
        /// </summary>
        /// <returns>True, tem comunicação, eletro está em burn-in.
        /// False, eletro não está em burn-in, ou não tem comunicação.</returns>
        public bool VerificaSeEletroEmBurnin()
        {
            string retorno = ""; // Variável que recebe retorno do eletro

            string Estado = "EnviarX";

            bool LoopVerificaComunicacao = true;
            int SolicitaçãoDeCaracter_i = 0;

            bool EletroEmBurnin = false;

            ClearBuffer();

            while (LoopVerificaComunicacao)
            {
                try
                {
                    if (Estado == "EnviarX")
                    {
                        EnviaComando('X');
                        SolicitaçãoDeCaracter_i++;
                        Estado = "RecebeDados";
                        tStartMs = GetCurrentMilli();
                    }
                    else if (Estado == "RecebeDados")
                    {
                        if (ExisteDadosBuffer())
                        {
                            lock (Buffer)
                                retorno = LerDadosSerial().Dequeue();

                            if (retorno.Contains("X"))
                            {
                                Log.Info("Eletro em burn-in: SIM");
                                EletroEmBurnin = true;
                                Estado = "Sair";
                            }
                            else if (retorno.Contains("x") || retorno.Contains("F"))
                            {
                                Log.Info("Eletro em burn-in: NÂo");
                                EletroEmBurnin = false;
                                Estado = "Sair";
                            }

                            tStartMs = GetCurrentMilli();
                        }
                        else
                            tStopMS = GetCurrentMilli();

                        if ((tStopMS - tStartMs) > 200)
                            Estado = "EnviarX";

                        if (SolicitaçãoDeCaracter_i > 20)
                        {
                            Log.Error("Não foi possivel verificar se o eletro está em burn-in");
                            Estado = "Sair";
                        }
                    }
                    else if (Estado == "Sair")
                        LoopVerificaComunicacao = false;
                }
                catch (Exception ex)
                {
                    Log.Error("Não foi possivel verificar se o eletro está em burn-in, \n Exception: " + ex);
                    return false;
                }

            }
            if (EletroEmBurnin)
                return true;

            return false;
        }

        /// <summary>
        /// Metodo que solicita o Número de Série do eletro
        /// </summary>
        /// <returns>Número de Serie do eletro</returns>
        string SolicitarNSdoEletro()
        {
            Log.Info("Solicita o NS de Serie");

            string retorno = "";

            string Estado = "EnviarW";

            bool LoopSolicitaNSdoEletro = true;
            int SolicitaçãoDeCaracter_W = 0;

            ClearBuffer();
            while (LoopSolicitaNSdoEletro)
            {
                if (Estado == "EnviarW")
                {
                    EnviaComando('W');
                    SolicitaçãoDeCaracter_W++;
                    Estado = "RecebeNS";
                    tStartMs = GetCurrentMilli();
                }
                else if (Estado == "RecebeNS")
                {
                    if (ExisteDadosBuffer())
                    {
                        lock (Buffer)
                            retorno += LerDadosSerial().Dequeue();
                        tStartMs = GetCurrentMilli();
                    }
                    else
                        tStopMS = GetCurrentMilli();

                    // The length is tested for equality, so a reply longer than 10 characters is
                    // only returned once the 5 s of silence have passed.
                    if (retorno.Length == 10)
                        Estado = "DevolveNS";
                    else if ((tStopMS - tStartMs) > 5000)
                        Estado = "DevolveNS";

                    if (retorno.Length == 0)
                    {
                        if ((tStopMS - tStartMs) > 1000)
                            Estado = "EnviarW";

                        if (SolicitaçãoDeCaracter_W > 10)
                        {
                            LoopSolicitaNSdoEletro = false;
                            retorno = null;
                        }
                    }
                }
                else if (Estado == "DevolveNS")
                {
                    LoopSolicitaNSdoEletro = false;
                }
            }
            Log.Info("NumeroDeSerie: " + retorno + ", Numero De Solicitacoes :" + SolicitaçãoDeCaracter_W);

            return retorno;
        }

        /// <summary>
        /// Metodo retorna o Número de Série do Eletro
        /// </summary>
        /// <returns>Número de Serie do eletro</returns>
        public string getNSdoEletro()
        {
            return NumeroDeSerieBELMENIA100;
        }

        /// <summary>
        /// Metodo que solicita o Modelo e  Versão de Firmware do BELMENIA
        /// </summary>
        /// <returns>Modelo e Versão do Firmware</returns>
        string SolicitarModeloEVersaoFW()
        {
            Log.Info("Solicita a Versão de Firmware");

            ClearBuffer();
            string retorno = "";

            string Estado = "EnviarV";

            bool LoopSolicitaVersaoFWdoEletro = true;
            int SolicitaçãoDeCaracter_V = 0;

            while (LoopSolicitaVersaoFWdoEletro)
            {
                if (Estado == "EnviarV")
                {
                    EnviaComando('V');
                    SolicitaçãoDeCaracter_V++;
                    Estado = "RecebeVersaoFW";
                    tStartMs = GetCurrentMilli();
                }
                else if (Estado == "RecebeVersaoFW")
                {
                    if (ExisteDadosBuffer())
                    {
                        lock (Buffer)
                            retorno += LerDadosSerial().Dequeue();
                        tStartMs = GetCurrentMilli();
                    }
                    else
                        tStopMS = GetCurrentMilli();

                    if (retorno.Length == 6)
                        Estado = "DevolveVersaoFW";
                    else if ((tStopMS - tStartMs) > 3000)
                        Estado = "DevolveVersaoFW";

                    if (retorno.Length == 0)
                    {
                        if ((tStopMS - tStartMs) > 300)
                            Estado = "EnviarV";

                        if (SolicitaçãoDeCaracter_V > 10)
                        {
                            LoopSolicitaVersaoFWdoEletro = false;
                            retorno = null;
                        }
                    }
                }
                else if (Estado == "DevolveVersaoFW")
                {
                    LoopSolicitaVersaoFWdoEletro = false;
                }
            }
            Log.Info("VersaoFW: " + retorno + ", Numero De Solicitacoes :" + SolicitaçãoDeCaracter_V);
            return retorno;
        }

        /// <summary>
        /// Metodo que devolve a versão do firmware do Eletro
        /// </summary>
        /// <returns>Versão do firmware</returns>
        public string getVersaoFW()
        {
            string ver = VersaoFWMEBT100;

            if (ver.Contains("P") && ver[ver.Length - 2] == '.')
                ver = ver.Insert(ver.Length - 1, "0");
            else if (ver.Length == 3)
            {
                ver = ver.Insert(0, "0");
                ver = ver.Insert(3, "0");
            }
            else if (ver.Length == 4)
                ver = ver.Insert(ver.IndexOf('.') == 1 ? 0 : 3, "0");

            return ver;
        }

        /// <summary>
        /// Metodo que devolve o modelo completo do Eletro
        /// </summary>
        /// <returns>Modelo do Eletro</returns>
        public string getModeloWMEBT100()
        {
            return ModeloWMEBT100;
        }

        /// <summary>
        /// Metodo que realiza o envio de caracter e recebimento de dados do EletroMED
        /// </summary>
        /// <param name="Caracter">Caracter de comunicacao com Eletro MED</param>
        /// <param name="QtdReceber">Quantidade de caracteres a receber</param>
        /// <returns>Dados do eletroMED</returns>
        public string EnviaERecebe(char Caracter, int QtdReceber)
        {
            ClearBuffer();
            string retorno = "";

            string Estado = "Enviar";

            bool LoopEnviaERecebe = true;
            int SolicitaçãoDeCaracter = 0;

            while (LoopEnviaERecebe)
            {
                if (Estado == "Enviar")
                {
                    EnviaComando(Caracter);
                    SolicitaçãoDeCaracter++;
                    Estado = "Recebe";
                    tStartMs = GetCurrentMilli();
                }
                else if (Estado == "Recebe")
                {
                    if (ExisteDadosBuffer())
                    {
                        lock (Buffer)
                            retorno += LerDadosSerial().Dequeue();
                        tStartMs = GetCurrentMilli();
                    }
                    else
                        tStopMS = GetCurrentMilli();

                    if (retorno.Length == QtdReceber)
                        Estado = "Devolve";
                    else if ((tStopMS - tStartMs) > 3000)
                        Estado = "Devolve";

                    if (retorno.Length == 0)
                    {
                        if ((tStopMS - tStartMs) > 300)
                            Estado = "Enviar";

                        if (SolicitaçãoDeCaracter > 10)
                        {
                            LoopEnviaERecebe = false;
                            retorno = null;
                        }
                    }
                }
                else if (Estado == "Devolve")
                {
                    LoopEnviaERecebe = false;
                }
            }

            return retorno;
        }

        /// <summary>
        /// Metodo que realiza a verificação de recebimento de Ack ou Nack
        /// </summary>
        /// <returns>True, recebeu Ack.
        /// False, recebeu Nack ou não recebeu resposta.</returns>
        public bool RespostaAckOuNack()
        {
            ClearBuffer();
            int QtdReceber = 1;
            string retorno = "";

            string Estado = "Recebe";

            bool LoopEnviaERecebe = true;

            tStartMs = GetCurrentMilli();

            while (LoopEnviaERecebe)
            {
                if (Estado == "Recebe")
                {
                    if (ExisteDadosBuffer())
                    {
                        lock (Buffer)
                            retorno += LerDadosSerial().Dequeue();
                        tStartMs = GetCurrentMilli();
                    }
                    else
                        tStopMS = GetCurrentMilli();

                    if (retorno.Length == QtdReceber)
                        Estado = "Devolve";
                    else if ((tStopMS - tStartMs) > 3000)
                        Estado = "Devolve";
                }
                else if (Estado == "Devolve")
                {
                    LoopEnviaERecebe = false;
                }
            }

            if (retorno.Contains(Convert.ToString(Convert.ToChar(0x06))))
                return true;

            return false;
        }
        #endregion

        #region XModem

        /// <summary>
        /// Meteodo que preenche o arquivo binario com (0x1A) para complementar a memoria total do Eletro
        /// </summary>
        /// <param name="ConteudoBin2"> byte com o conteudo do arquivo Bin</param>
        /// <returns>Retorna o byte completo para a grava de tamanho fixo de 57kB</returns>
        public byte[] CompletaArquivo(byte[] ConteudoBin2)
        {
            int i;
            int SizeConteudoBin = ConteudoBin2.Length;
            byte[] ConteudoBinCompleto = new byte[57344];

            int NumPacotes128 = (SizeConteudoBin / 128);

            if (SizeConteudoBin % 128 != 0)
                NumPacotes128++;

            for (i = 0; i < 0xe000; i++)
            {
                if (i < SizeConteudoBin)
                    ConteudoBinCompleto[i] = ConteudoBin2[i];
                else if (i < NumPacotes128 * 128)  // Preenchendo o resto do ultimo pacote de 128 bytes enviados
                    ConteudoBinCompleto[i] = 0x1A;
                else
                    ConteudoBinCompleto[i] = 0xFF;

            }

            return ConteudoBinCompleto;
        }

        /// <summary>
        /// Meteodo que realiza o calculo do CRC de um conteudo em Bin
        /// </summary>
        /// <param name="ConteudoBin">Conteudo do Binario a ser calculado o CRC</param>
        /// <returns>string com o CRC calculado</returns>
        public string CalculaCRCArquivoEMemoriaTotal(byte[] ConteudoBin)
        {
            CalculaCRC classCRC = new CalculaCRC();
            byte[] ConteudoBin2 = CompletaArquivo(ConteudoBin);
            byte[] CRC_Bytes = BitConverter.GetBytes(classCRC.CalculaCRC16(ConteudoBin2));
            // The bytes are put in big-endian order, so the last four hex digits are the low 16
            // bits of the value.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(CRC_Bytes);
            return BitConverter.ToString(CRC_Bytes).Replace("-", "").Substring(4,4);
        }

        /// <summary>
        /// Meteodo que inicializa a comunicacao com o Eletro e identifica o eletro conectado
        /// </summary>
        /// <param name="PortaSerialEletro">Porta Serial do Eletro</param>
        /// <returns>'s', se houve a inicilizacao correta do Eletro. 
        /// 'f', se houve algum problema na inicilizacao do eletro.
        /// 'n', se o acesso à porta foi negado.
        /// 'x', se a porta serial não existe.</returns>
        public char IniciaComunicacaoBELMENIA100(string PortaSerialEletro)
        {
            char retorno = 'f';

            try
            {
                #region abrir porta serial
                // A name with a colon, such as "COM5:...", is treated as a Bluetooth entry, and
                // only the part before the colon is opened.
                int indexBluetooth = PortaSerialEletro.IndexOf(':');

                if (indexBluetooth > 0)
                {
                    string PortaBlueTooth = PortaSerialEletro.Remove(indexBluetooth);
                    Log.Info("Abrir porta serial: " + PortaBlueTooth);
                    if (VerificaSePortaSerialExiste(PortaBlueTooth))
                        AbrirSerial(PortaBlueTooth);
                    else
                        return 'x';
                }
                else
                {
                    Log.Info("Abrir porta serial: " + PortaSerialEletro);
                    if (VerificaSePortaSerialExiste(PortaSerialEletro))
                        AbrirSerial(PortaSerialEletro);
                    else
                        return 'x';
                }
                #endregion

                #region identificar Eletro
                if (VerificaComunicacaoDoBELMENIA100())
                {
                    #region Solicita o Numero De Serie Da belmenia100
                    NumeroDeSerieBELMENIA100 = SolicitarNSdoEletro();
                    #endregion

                    #region Solicita a Versão de Firmware
                    // The first character of the reply names the model, and the rest is stored as
                    // the version. A null reply throws here, and the outer catch turns that into
                    // 'f'.
                    int posColchete = 0;
                    string fw = SolicitarModeloEVersaoFW();
                    VersaoFWMEBT100 = fw.Remove(0, 1);
                    posColchete = fw.Length;
                    fw = fw.Remove(1, (posColchete - 1));
                    #region Identificação do Eletro Pelo Primeiro Dado da Versão do Firmware
                    if (fw == "W")
                        ModeloWMEBT100 = "Wincardio";
                    else if (fw == "E")
                        ModeloWMEBT100 = "ErgoPC";
                    else if (fw == "M")
                        ModeloWMEBT100 = "Elite";
                    else
                        ModeloWMEBT100 = "NULL";
                    #endregion
                    #endregion

                    retorno = 's';
                }
                else
                {
                    retorno = 'f';
                    Log.Error("Tenta Abrir Porta Serial Novamente");
                }
                #endregion
            }
            catch (Exception ex)
            {
                // SerialPort.Open reports access denied as UnauthorizedAccessException, whatever
                // the language of the system messages.
                if (ex.InnerException is UnauthorizedAccessException)
                {
                    retorno = 'n';
                    Log.Error("O acesso à porta " + PortaSerialEletro + "' foi negado.");
                }
                else
                {
                    retorno = 'f';
                    Log.Error("Tenta Abrir Porta Serial Novamente, Exception: " + ex);
                }
            }
            return retorno;
        }



        /// <summary>
        /// Metodo que finaliza a comunicação com Eletro
        /// </summary>
        /// <returns>True, comunicação finalizada e porta serial fechada</returns>
        /// <returns>False, comunicação não foi finalizada.</returns>
        public bool FinalizaComunicacaoBELMENIA100()
        {
            try
            {
                if (VerificaSePortaAberta())
                    ClosePorta();

                Log.Info("Comunicação com Eletro Finalizado com sucesso");
                return true;

            }
            catch (Exception ex)
            {
                Log.Error("Erro ao finaliza comunicação com Eletro" + ex);
                MessageBox.Show("Erro ao finaliza comunicação com Eletro\n\n" + ex);
                return false;
            }
        }

        /// <summary>
        /// Metodo que solicita Reinicio do Eletro
        /// </summary>
        public void ReinicaEletro()
        {
            if (VerificaSePortaAberta())
                EnviaComando('r');

        }

        /// <summary>
        /// Metodo que inicializa o comando Bootloader do Eletro
        /// </summary>
        /// <returns>Retorno do Eletro, ou null se o eletro não respondeu ou não ficou pronto</returns>
        public string IniciaBootloader()
        {

            // 'b' expects a 44-character reply, and 'u' must then get "uReadyC" before packets are
            // sent.
            string Comando = EnviaERecebe('b', 44);
            if (Comando == null || !Send_u())
                return null;
            return TrataString(Comando); ;

        }
        #endregion

        #region XModem Funções

        /// <summary>
        /// Metodo que solicita e verifica o recebimento do caracter u para o Ready do eletro
        /// </summary>
        /// <returns>True, caracter do eletro é igual ao esperado</returns>
        /// <returns>False, caracter do eletro é diferente do esperado</returns>
        public bool Send_u()
        {
            // Any mismatch or exception shows a message box and returns false, so this call can
            // block on UI.
            try
            {
                string RespostaPerc = EnviaERecebe('u', 11);
                RespostaPerc = TrataString(RespostaPerc);

                if (RespostaPerc == "uReadyC")
                {
                    return true;
                }
                else
                    throw new InvalidOperationException("Ready não recebido");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erro ao enviar u.\n\n\n1-Erro no comando u.\n2-" + ex.Message + ".", "Atenção");
                return false;
            }
        }



        /// <summary>
        /// Metodo que monta os pacotes XModem de 128 bytes a partir do conteudo do arquivo Bin,
        /// com o numero de sequência de cada pacote
        /// </summary>
        /// <param name="ConteudoBin">Conteudo do arquivo Bin</param>
        public void setMontaPacotes(byte[] ConteudoBin)
        {
            XModem ClassMontaPacotes = new XModem();

            int i, j;
            int cont = 0; // posição dos bytes dentro do Arquivo Bin
            int SizeConteudoBin = ConteudoBin.Length;
            int iNsSeq = 1;
            byte[] PacotesAuxiliar = new byte[128];
            byte[] PacotesAuxiliar2 = new byte[133];

            int NumPacotes128 = (SizeConteudoBin / 128);

            if (SizeConteudoBin % 128 != 0)
                NumPacotes128++;

            ConteudoBinPacotes128 = new byte[NumPacotes128, 133];

            for (i = 0; i < NumPacotes128; i++)
            {
                if (iNsSeq == 256)
                    iNsSeq = 0;

                for (j = 0; j < 128; j++)
                {
                    if (cont < SizeConteudoBin)
                        PacotesAuxiliar[j] = ConteudoBin[cont++];
                    else // Complemtando o resto do ultimo pacote de 128 bytes
                        PacotesAuxiliar[j] = 0x1A;
                }

                PacotesAuxiliar2 = ClassMontaPacotes.sendXModem(iNsSeq++, PacotesAuxiliar);
                int k = 0;
                foreach (byte Packet in PacotesAuxiliar2)
                {
                    ConteudoBinPacotes128[i, k++] = Packet;
                }

            }


        }

        /// <summary>
        /// Metodo para recebimento da quantidade de pacotes
        /// </summary>
        /// <returns>Quantidade de pacotes</returns>
        public int getQtdPacotes()
        {
            // Number of rows, which is the packet count.
            return ((ConteudoBinPacotes128.Length) / (ConteudoBinPacotes128.GetLength(1)));
        }

        /// <summary>
        /// Metodo para recebimento de pacotes 
        /// </summary>
        /// <param name="numPacote">Numero de pacotes</param>
        /// <returns>Pacote Solicitado</returns>
        public byte[] getPacote(int numPacote)
        {
            // numPacote is zero-based and must be less than getQtdPacotes(), or the array access
            // throws.
            byte[] Pacote = new byte[133];

            for (int i = 0; i < 133; i++)
                Pacote[i] = ConteudoBinPacotes128[numPacote, i];

            return Pacote;
        }
        #endregion
    }

}
