using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

namespace FirmwareUpdateBELMENIA100
{
    class ArquivoBIN
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        string LocaldoArquivoBIN;

        /* variaveis armazena dados do arquvo Bin*/
        string NomeArquivoBIN;
        int SizeConteudoBin;
        string ModeloDoBin;
        string CRCArquivoBIN;
        string VersaoArquivoBIN;


        /// <summary>
        /// Metodo de busca pelo ultimo arquivo Bin, padrão Wincardio_P4.1_ABCD.Bin
        /// </summary>
        /// <param name="FolderBin">Pasta Bin como padrão na raiz do programa</param>
        /// <param name="ModeloCompleto">Modelo do Eletro: Wincardio, Elite ou ErgoPC</param>
        /// <returns>Path + Nome do arquivo Found</returns>
        public string BuscaArquivoBin(string FolderBin, string ModeloCompleto)
        {
            string FullNameArquivoBin = null;
            if (Directory.Exists(FolderBin))
            {
                DirectoryInfo d = new DirectoryInfo(FolderBin);

                FileInfo[] Files = d.GetFiles("*", SearchOption.TopDirectoryOnly);

                // "00.00" ranks as 0, so any version above zero replaces it.
                string VersaoFW_INI = "00.00";
                foreach (FileInfo file in Files)
                {
                    if (file.Name.Contains(ModeloCompleto))
                    {
                        Match match = Regex.Match(file.Name, @"P?\d{1,2}\.\d{1,2}");
                        if (match.Success)
                        {
                            if (NumVersaoEmInt(getVersaoBin(match.Value)) > NumVersaoEmInt(VersaoFW_INI))
                            {
                                FullNameArquivoBin = file.FullName;
                                VersaoFW_INI = getVersaoBin(match.Value);
                            }
                        }
                    }
                }

            }
            else
                Log.Error("Não foi possível encontrar a pasta Bin.");

            setLocalArquivoBIN(FullNameArquivoBin);

            return FullNameArquivoBin;

        }

        /// <summary>
        /// Metodo que converte a versão do firmware em um número inteiro
        /// </summary>
        /// <param name="sVersao">Versão do arquivo</param>
        /// <returns>Versão em Int32</returns>
        private int NumVersaoEmInt(string sVersao)
        {

            Int32 RetornoVersao = (Convert.ToInt16(sVersao.Replace("P", "").Replace(".", "")));

            if (sVersao.Contains("P"))
                RetornoVersao--;

            return RetornoVersao;

        }

        /// <summary>
        /// Metodo que realiza a leitura do Arquivo BIN e retorna seu conteudo em um vetor de Bytes
        /// </summary>
        /// <param name="FullNomeArquivo">Diretório + Nome do Arquivo</param>
        /// <returns>Conteudo do arquivo Bin</returns>
        public byte[] ConteudoBinBytes(string FullNomeArquivo)
        {
            byte[] DadosFile;

            //Busca o Lugar e o Arquivo .bin
            using (FileStream TStream = new FileStream(FullNomeArquivo, FileMode.Open, FileAccess.Read))
            {
                BinaryReader Binary = new BinaryReader(TStream);

                DadosFile = Binary.ReadBytes((int)TStream.Length);
                SizeConteudoBin = (int)TStream.Length;
            }
            NomeArquivoBIN = FullNomeArquivo;
            // Removes characters one at a time until no backslash is left, which keeps only the
            // file name.
            while (NomeArquivoBIN.Contains('\\'))
                NomeArquivoBIN = NomeArquivoBIN.Remove(0, 1);

            if (NomeArquivoBIN.Contains("Wincardio"))
                ModeloDoBin = "Wincardio";
            else if (NomeArquivoBIN.Contains("ErgoPC"))
                ModeloDoBin = "ErgoPC";
            else if (NomeArquivoBIN.Contains("Elite"))
                ModeloDoBin = "Elite";

            Match MatchVersao = Regex.Match(NomeArquivoBIN, @"P?\d{1,2}\.\d{1,2}");

            if (MatchVersao.Success)
                VersaoArquivoBIN = MatchVersao.Value;

            // Takes the first run of four hex digits in the name as the expected CRC. Any earlier
            // four-character hex run in the name would be taken instead.
            Match MatchCRC = Regex.Match(NomeArquivoBIN, @"[\da-fA-F]{4}");

            if (MatchCRC.Success)
                CRCArquivoBIN = MatchCRC.Value;

            return DadosFile;
        }

        /// <summary>
        /// Metodo de captura da versão do firmware no arquivo Bin
        /// </summary>
        /// <returns>Versão do firmware contido dentro do arquivo Bin</returns>
        public string getVersaoArquivoBin()
        {

            return getVersaoBin(VersaoArquivoBIN);
        }

        /// <summary>
        /// Same padding as BELMENIA100.getVersaoFW. For example, "4.1" becomes "04.01", "10.1"
        /// becomes "10.01" and "P4.1" becomes "P4.01".
        /// </summary>
        private string getVersaoBin(string Value)
        {
            if (Value.Contains("P") && Value[Value.Length - 2] == '.')
                Value = Value.Insert(Value.Length - 1, "0");
            else if (Value.Length == 3)
            {
                Value = Value.Insert(0, "0");
                Value = Value.Insert(3, "0");
            }
            else if (Value.Length == 4)
                Value = Value.Insert(Value.IndexOf('.') == 1 ? 0 : 3, "0");


            return Value;
        }

        /// <summary>
        /// Metodo responsavel pelo recebimento do CRC do arquivo e bin
        /// </summary>
        /// <returns>CRC em string contido no arquivo</returns>
        public string getCRCArqivoBin()
        {
            return CRCArquivoBIN;
        }

        /// <summary>
        /// Metodo que retorna o tamanho do arquivo em bytes
        /// </summary>
        /// <returns>Tamanho do arquivo</returns>
        public int getSizeConteudoBin()
        {
            return SizeConteudoBin;
        }

        /// <summary>
        /// Metodoque faz a captura do nome do arquivo
        /// </summary>
        /// <returns>Nome do arquivo localizado</returns>
        public string getNomeDoArquivo()
        {
            return NomeArquivoBIN;
        }

        /// <summary>
        /// Metodo que faz o recebimento do nome do eletro existente no arquivo.
        /// </summary>
        /// <returns>Nome do eletro que o arquivo Bin de atualização é compativel</returns>
        public string getModeloDoBin()
        {
            return ModeloDoBin;
        }


        /// <summary>
        /// Metodo que define o local do arquivo
        /// </summary>
        /// <param name="sLocaldoArquivoBIN">Local do arquivo</param>
        public void setLocalArquivoBIN(string sLocaldoArquivoBIN)
        {
            LocaldoArquivoBIN = sLocaldoArquivoBIN;
        }

        /// <summary>
        /// Metodo que captura o local do arquivo
        /// </summary>
        /// <returns>Local do arquivo</returns>
        public string getLocaldoArquivoBIN()
        {
            return LocaldoArquivoBIN;
        }

    }
}
