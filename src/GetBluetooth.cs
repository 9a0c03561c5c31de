#region Imports

using System.Collections.Generic;
using System.Linq;

#endregion

namespace FirmwareUpdateBELMENIA100
{
    /// <summary>
    /// Rescans the registry on every call; verbose logging is switched off first, so only the
    /// unconditional console messages appear.
    /// </summary>
    public class GetBluetooth
    {        
        public string[] getDeviceNamesBluetooth()
        {
            Bluetooth.VerboseMode = false;          //Verbose mode não está implementado nessa classe
            return Bluetooth.DeviceNames.ToArray();
        }
    }

    /// <summary>
    /// ToString gives "Name [ Port ] DeviceId", for example "Sensor [ COM5 ] 0123456789AB"; a null
    /// member prints as nothing.
    /// </summary>
    public class BluetoothDevice
    {
        #region Public Properties

        public string Name { get; set; }

        public string Port { get; set; }

        public string DeviceId { get; set; }

        #endregion

        #region Public Methods

        public override string ToString()                           //Método para retornar os valores dos bluetooths diponíveis
        {
            return string.Format("{0} [ {1} ] {2}", Name, Port, DeviceId);
        }

        #endregion
    }

    public class Bluetooth
    {
        #region Constants

        /// <summary>
        /// Device id parsed from a BTHENUM entry that SetDevicePorts skips before any lookup.
        /// </summary>
        private const string NullDeviceId = "000000000000";
        private const string BluetoothRegKey = @"SYSTEM\CurrentControlSet\Enum\BTHENUM";
        private const string BluetoothRegKey7 = @"SYSTEM\CurrentControlSet\services\BTHPORT\Parameters\LocalServices";

        #endregion

        #region Fields

        /// <summary>
        /// Keyed by device id, so each physical device appears once however many registry entries
        /// name it.
        /// </summary>
        private readonly Dictionary<string, BluetoothDevice> _devices = new Dictionary<string, BluetoothDevice>(); //Dicionário que armazena os dados das chaves do registro

        #endregion

        #region Properties

        public BluetoothDevice[] Devices { get { return _devices.Values.ToArray(); } }  //Array do tipo BluetoothDevice com os valores armazenados no dicionário acima

        public static bool VerboseMode { get; set; }    //Modo usada no método abaixo

        #endregion

        #region Debug

        private static void Verbose(string message, params object[] args)
        {
            if (VerboseMode)
                System.Console.WriteLine("{0}", string.Format(message, args));
        }

        #endregion

        /// <summary>
        /// Runs a full registry scan on each get. Devices without a COM port are left out, and each
        /// entry reads "Port: Name", for example "COM5: Sensor".
        /// </summary>
        public static List<string> DeviceNames  //Retorna a lista de bluetooths disponíveis (nome dos dispositivos)
        {
            get
            {
                var devices = new List<string>();
                foreach (var device in GetBluetoothDevices())
                {
                    if (!string.IsNullOrEmpty(device.Port))
                        devices.Add(string.Format("{0}: {1}", device.Port, device.Name));
                }
                return devices;
            }
        }

        #region Public Static Methods       

        /// <summary>
        /// Names must be gathered before ports, because SetDevicePorts only fills devices already
        /// in the dictionary and never adds new ones.
        /// </summary>
        public static BluetoothDevice[] GetBluetoothDevices()   //Método que chama os métodos de obtenção dos valores das chaves do registro e setando COMs
        {
            var bt = new Bluetooth();
            bt.GetDeviceNames();
            bt.SetDevicePorts();
            return bt.Devices;
        }

        #endregion

        #region Analisa Registro para Win7

        /// <summary>
        /// AssocBdAddr is read as bytes, turned into "xx-xx-..." text by GetValue, then reversed
        /// into the id format by GetDeviceToken. If an id repeats, the first entry found is kept.
        /// </summary>
        private void GetDeviceNamesForWindows7()    //Método que obtém os dados do registro do windows 7
        {
            using (var parent = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(BluetoothRegKey7, false))
            {
                if (parent == null)
                {
                    System.Console.WriteLine("GetLocalServices: missing HKLM {0}", BluetoothRegKey7);
                    return;
                }

                foreach (var subkey in parent.GetSubKeyNames())     //Pega o nome de todas as chaves dentro do LocalServices
                {
                    using (var key = OpenSubKey(parent, subkey))    //Abre a chave que contém a chave GUID
                    {
                        if (key == null)
                            continue;

                        foreach (var subname in key.GetSubKeyNames())   //Obtém todas as chaves após o GUID
                        {
                            using (var subkey1 = OpenSubKey(key, subname))  //Abre a chave que dá acesso ao ServiceName e ao AssocBdAddr
                            {
                                if (subkey1 == null)
                                    continue;
                                
                                // Null when the value is missing, so the device may be added
                                // without a name.
                                var serviceName = GetValue(subkey1, "ServiceName", null);   //Pega o ServiceName
                                var readt = GetValue(subkey1, "AssocBdAddr", null);
                                var deviceId = GetDeviceToken(readt);   //Pega o DeviceID
                                if (string.IsNullOrEmpty(deviceId))     //Verifica se o DeviceId está coreto
                                {
                                    System.Console.WriteLine("GetLocalServices: Missing required deviceId");
                                    continue;
                                }

                                var dev = new BluetoothDevice { Name = serviceName, DeviceId = deviceId };
                                Verbose("GetLocalServices: Add {0}", dev);

                                if (!_devices.ContainsKey(deviceId))    //Verifica se o o deviceId existe no dicionário
                                    _devices.Add(deviceId, dev);    //Adiciona valores ao dicionário que lista os bluetooths disponíveis
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Windows 7 data is read first, so its service names win: the Windows 8 pass only fills
        /// Name when it is still empty.
        /// </summary>
        private void GetDeviceNames()           //Obtém os nomes dos dispositivos pelos registros do windows 7 e do windows 8
        {
            GetDeviceNamesForWindows7();
            GetDeviceNamesForWindows8();
        }

        #endregion

        #region Analisa Registro para Win8

        /// <summary>
        /// The device id is the text between the first and second '_' of each BTHENUM entry name. A
        /// device not seen in the Windows 7 pass is added here.
        /// </summary>
        private void GetDeviceNamesForWindows8()    //Método que obtém os dados do registro do windows 8
        {
            using (var bthparent = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(BluetoothRegKey, false))
            {
                if (bthparent == null)
                {
                    System.Console.WriteLine("GetDeviceNamesForWindows8: missing HKLM {0}", BluetoothRegKey);
                    return;
                }

                foreach (var subkey in bthparent.GetSubKeyNames())      //Pega o nome de todas as chaves dentro do BTHENUM
                {
                    using (var key = OpenSubKey(bthparent, subkey))     //Abre a chave que contém as chaves HCI
                    {
                        if (key == null)
                            continue;

                        foreach (var name in key.GetSubKeyNames())      //Obtém todas as chaves HCI
                        {
                            using (var subkey1 = OpenSubKey(key, name)) //Abre a chave que dá acesso ao FriendlyName e ao DeviceID
                            {
                                if (subkey1 == null)
                                    continue;

                                BluetoothDevice dev;
                                var deviceId = GetDeviceName2(name);    //Obtém a subchave HCI
                                if (string.IsNullOrEmpty(deviceId))     //Verifica se o DeviceId está coreto
                                    continue;

                                // Falls back to the registry entry name when FriendlyName is
                                // missing.
                                var friendlyName = GetValue(subkey1, "FriendlyName", name); //Obtém os dados da chave que contém o nome dos bluetooths
                                if (!_devices.TryGetValue(deviceId, out dev))
                                {
                                    dev = new BluetoothDevice();
                                    _devices.Add(deviceId, dev);    //Adiciona valores ao dicionário que lista os bluetooths disponíveis
                                }

                                // Keeps a name already set by the Windows 7 pass.
                                if (string.IsNullOrEmpty(dev.Name))
                                    dev.Name = friendlyName;

                                dev.DeviceId = deviceId;
                                Verbose("GetDevicenamesForWindows8: Add {0}", dev);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only BTHENUM groups whose name contains "LOCALMFG" are used. The first valid port found
        /// for a device is kept, and later entries for the same device are skipped.
        /// </summary>
        private void SetDevicePorts()   //Método que seta a COM correta dos devidos dispostivos
        {
            using (var bthparent = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(BluetoothRegKey, false))
            {
                if (bthparent == null)
                {
                    System.Console.WriteLine("SetDevicePorts: missing HKLM {0}", BluetoothRegKey);
                    return;
                }

                foreach (var sub1 in bthparent.GetSubKeyNames())    //Pega o nome de todas as chaves do BTHENUM
                {
                    using (var sub2 = OpenSubKey(bthparent, sub1))  //Abre a chave 1
                    {
                        if (sub2 == null)
                            continue;

                        foreach (var name in sub2.GetSubKeyNames())
                        {
                            using (var subkey1 = OpenSubKey(sub2, name))
                            {
                                if (subkey1 == null)
                                    continue;

                                if (!sub1.Contains("LOCALMFG"))  //Verifica se o bluetooth é "real" compara há quais bluetooths integrados usam esse GUID
                                    continue;

                                BluetoothDevice dev;
                                var deviceId = GetDeviceName(name); //parse do deviceId
                                // This check comes before the empty check, so these entries are
                                // skipped without a log message.
                                if (deviceId == NullDeviceId)  //Caso seu resultado for esse ele evita de ir para o final do loop e continua o laço
                                    continue;

                                if (string.IsNullOrEmpty(deviceId))     //Verifica se o DeviceId está coreto
                                {
                                    System.Console.WriteLine("SetDevicePorts:Missing DeviceId for {0}\\{1}", sub1, name);
                                    continue;
                                }

                                if (!_devices.TryGetValue(deviceId, out dev))   //Verifica se o bluetooth é valido (a chave retornou erro ou não foi encontrada)
                                {
                                    System.Console.WriteLine("SetDevicePorts: Missing DeviceInfo for device: {0} {1}\\{2}", deviceId, sub1, name);
                                    continue;
                                }
                                if (!string.IsNullOrEmpty(dev.Port))
                                    continue;

                                // Checked here so that a missing key gets its own log message,
                                // separate from a missing PortName value.
                                if (!subkey1.GetSubKeyNames().Contains("Device Parameters"))  //Verifica se o a chave "Device Parameters" existe
                                {
                                    System.Console.WriteLine("SetDevicePorts:Missing Device Parameters for {0}\\{1}", sub1, name); ;
                                    continue;
                                }

                                var portName = GetPortName(subkey1);    //Pega o valor da COM que o bluetooth está funcionando
                                
                                if (string.IsNullOrEmpty(portName)) //Verifica se o valor da COM está correto
                                {
                                    System.Console.WriteLine("SetDevicePorts: Missing PortName for {0}", name);
                                    continue;
                                }

                                dev.Port = portName;    //Userve para setar a COM no dropbox e para usar no resto do código.
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Returns the text before the first '}' only when it is exactly 39 characters long. It
        /// also returns null when '}' is missing or is the first character. A null value throws.
        /// </summary>
        public static string GetDeviceGuid(string value)    //Método que obtém o valor do GUID do serviço de bluetooth
        {
            Verbose("GetDeviceGuid: {0}", value);

            var pos = value.IndexOf("}");
            if (pos > 0)
            {
                var guid = value.Substring(0, pos);
                if (guid.Length == 39)
                {
                    Verbose("GetDeviceGuid: returns {0}", guid);
                    return guid;
                }
            }

            return null;
        }

        /// <summary>
        /// Takes the part before the first '_' and returns its last '&amp;' segment, for example
        /// "A&amp;B&amp;0123456789AB_C" gives "0123456789AB". A name with no '_' gives "".
        /// </summary>
        private static string GetDeviceName(string value)   //Método que obtém o final do GUID do serviço para verficar se é o bluetooth certo
        {
            string[] mac = value.Split('_');
            if (mac.Length <= 1)
            {
                System.Console.WriteLine("GetDeviceName: name parse error on {0}", value);
                return "";
            }

            string[] parts = mac[0].Split('&');
            if (parts.Length == 0)
            {
                System.Console.WriteLine("GetDeviceName: name parse error on {0}", value);
                return "";
            }

            string name = parts[parts.Length - 1];
            Verbose("GetDeviceName: returns {0}", name);
            return name;
        }

        /// <summary>
        /// Returns the second '_' segment, for example "X_0123456789AB_Y" gives "0123456789AB". A
        /// name with no '_', or with an empty second segment, gives "".
        /// </summary>
        private static string GetDeviceName2(string value) //Método que obtém o hci do GUID (aquele que se conecta o server do bluetooth com o programa)
        {
            string[] mac = value.Split('_');
            if (mac.Length <= 1)
            {
                System.Console.WriteLine("GetDeviceName2: name parse error on {0}", value);
                return "";
            }

            string MAC = mac[1];
            if (string.IsNullOrEmpty(MAC))
            {
                System.Console.WriteLine("GetDeviceName2: parse error on {0}", value);
                return "";
            }

            Verbose("GetDeviceName2: returns {0}", MAC);
            return MAC;
        }

        /// <summary>
        /// Returns null when "Device Parameters" or its PortName value is missing. A PortName
        /// stored as something other than a string makes the cast throw.
        /// </summary>
        private static string GetPortName(Microsoft.Win32.RegistryKey key)  //Método que obtém a COM a partir da chave "Device Parameters"
        {
            using (var subkey = OpenSubKey(key, "Device Parameters"))   //Obtém a chave que dá acesso a COM
            {
                if (subkey == null || !subkey.GetValueNames().Contains("PortName")) //Verifica se a chave anterior realmente existe e se o valor da COM é valido
                    return null;

                var portName = (string)subkey.GetValue("PortName"); //Obtém a COM
                Verbose("GetPortName: {0}", portName);
                return portName;
            }
        }

        /// <summary>
        /// Reverses the first six byte groups and upper-cases them. For example "01-23-45-67-89-ab"
        /// gives "AB8967452301". Fewer than six groups gives null, and groups after the sixth are
        /// ignored.
        /// </summary>
        public static string GetDeviceToken(string value)   //Método que transforma o formato MAC do bluetooth para a forma que é guardado no registro (de trás pra frente todos os bytes = MAC)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            // value will be in form xx-xx-xx-xx-xx-xx and end is most significant
            var parts = value.ToUpper().Split('-');
            if (parts.Length < 6)
                return null;

            var token = string.Join("", parts.Take(6).Reverse());
            Verbose("GetDeviceToken: {0}", token);
            return token;
        }

        /// <summary>
        /// A string value is returned unchanged and a binary value is returned as dash-separated
        /// hex, such as "0A-1B". Any other value type gives null, not defaultValue; defaultValue is
        /// used only when the value is missing.
        /// </summary>
        private static string GetValue(Microsoft.Win32.RegistryKey key, string name, string defaultValue = null)   //Obtém os valores e as chaves em geral
        {
            if (!key.GetValueNames().Contains(name))
            {
                System.Console.WriteLine("Missing Value: {0}", name);
                return defaultValue;
            }

            var val = key.GetValue(name);
            var vs = val as string;
            if (vs != null)
            {
                Verbose("GetValue: {0} {1}", name, vs);
                return vs;
            }

            var bits = val as byte[];
            if (bits != null)
            {
                vs = System.BitConverter.ToString(bits);
                Verbose("GetValue: {0} {1}", name, vs);
                return vs;
            }

            return null;
        }

        /// <summary>
        /// A null parent gives null, so callers can chain opens and test once. Keys are opened
        /// read-only, and a failed open is always logged, even with verbose mode off.
        /// </summary>
        private static Microsoft.Win32.RegistryKey OpenSubKey(Microsoft.Win32.RegistryKey key, string name) //Abre as chaves dos subkeys
        {
            if (key == null)
                return null;

            // Shortened only for the log text; the open below uses the unchanged name.
            var strippedKey = key.Name.Replace(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\", "");
            Verbose("OpenSubKey: {0}\\{1}", strippedKey, name);
            var subkey = key.OpenSubKey(name, false);
            if (subkey == null)
                System.Console.WriteLine("OpenSubKey: {0}\\{1}", strippedKey, name);

            return subkey;
        }

        #endregion

    }
}
