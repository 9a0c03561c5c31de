using System;
using System.IO;

namespace FirmwareUpdateBELMENIA100
{
    class ArquivoINI
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Metodo responsavel pela atualização do arquivo INI, indicando ao eletro 
        /// que o firmware de seu eletro já está atualizado
        /// </summary>
        /// <param name="PathFileINI">Path do arquivo INI</param>
        public void setAtualizaFWINI(string PathFileINI)
        {
            try
            {
                string[] varFile = File.ReadAllLines(PathFileINI);
                for (int i = 0; i < varFile.Length; i++)
                {
                    // The length check keeps Substring(0, 10) from throwing on short lines.
                    if (varFile[i].Length >= 10)
                    {
                        if (varFile[i].Substring(0, 10) == "AtualizaFW")
                        {
                            varFile[i] = "AtualizaFW=0";
                            // The whole file is rewritten every time a matching line is found, and
                            // every "AtualizaFW" line is set to 0.
                            File.WriteAllLines(PathFileINI, varFile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Metodo que realiza a busca no arquivo INI da Porta Serial
        /// </summary>
        /// <param name="PathFileINI">Path do arquivo INI</param>
        /// <returns>Porta Serial que esta contida na variável</returns>
        public string PortaSerialINI(string PathFileINI)
        {
            string PortaSerial = null;
            string retornoPorta = null;
            try
            {
                // When the file does not exist, the argument itself is treated as a port number,
                // and "COM" and ":" are added around it. This gives the same form as the Bluetooth
                // entry handled in IniciaComunicacaoBELMENIA100.
                if (!File.Exists(PathFileINI))
                {
                    PortaSerial = "COM";
                    PortaSerial += PathFileINI;
                    PortaSerial += ":";
                }
                else
                {
                    string[] varFile = File.ReadAllLines(PathFileINI);

                    retornoPorta = "PortaEletro";
                    // Only "PortaEletro" is searched, so the "PortaSerialBlue" branch never
                    // matches. The "+ 1" skips the '='. If several lines match, the last one wins,
                    // and the result is null if none match.
                    foreach (string line in varFile)
                    {
                        if (line.Contains(retornoPorta))
                        {
                            if (retornoPorta == "PortaEletro")
                                PortaSerial = line.Substring(retornoPorta.Length + 1);
                            if (retornoPorta == "PortaSerialBlue")
                            {
                                PortaSerial = "COM";
                                PortaSerial += line.Substring(retornoPorta.Length + 1);
                                PortaSerial += ":";
                            }
                        }
                    }
                }

                return PortaSerial;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Metodo que realiza a busca no arquivo INI da variavel 'AtualizaFW='
        /// </summary>
        /// <param name="PathFileINI">Path do arquivo INI</param>
        /// <returns>Variavel 'AtualizaFW='</returns>
        public string AtualizaFWINI(string PathFileINI)
        {
            // Returns "0" when no line matches. Only the single character after "AtualizaFW=" is
            // read, so a line with no such character is skipped.
            string retornoAtualiza = "0";

            try
            {
                string[] varFile = File.ReadAllLines(PathFileINI);


                foreach (string line in varFile)
                {
                    if (line.Length >= 12)
                    {
                        if (line.Substring(0, 10) == "AtualizaFW")
                            retornoAtualiza = line.Substring(11, 1); // Variável de atualização de Firmware
                    }
                }

                return retornoAtualiza;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
    }
}
