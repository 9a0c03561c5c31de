/*
 * xUnit tests that need no device connected: Bluetooth address and GUID parsing, reading local
 * services from the registry, serial port errors and reply text cleanup.
 */
using System;
using Microsoft.Win32;
using Xunit;

namespace FirmwareUpdateBELMENIA100.Tests
{
    /// <summary>
    /// Lista Bluetooth e porta serial sem eletro conectado.
    /// </summary>
    public class ComunicacaoTests
    {
        [Fact]
        public void GetDeviceToken_InverteOsSeisGruposDoEndereco()
        {
            // The six hex pairs are reversed and uppercased; an address with five pairs gives
            // null.
            Assert.Equal("AB8967452301", Bluetooth.GetDeviceToken("01-23-45-67-89-ab"));
            Assert.Null(Bluetooth.GetDeviceToken("01-23-45-67-89"));
        }

        [Fact]
        public void GetDeviceGuid_DevolveOTextoAntesDaChaveSoComTamanho39()
        {
            string Guid39 = "ab{00001101-0000-1000-8000-00805F9B34FB";

            // Guid39 is 39 characters: "ab", "{" and a 36-character GUID. Text before "}" is
            // returned only at that length; the plain braced GUID has 37 before "}", and a string
            // with no "}" gives null.
            Assert.Equal(Guid39, Bluetooth.GetDeviceGuid(Guid39 + "}_1"));
            Assert.Null(Bluetooth.GetDeviceGuid("{00001101-0000-1000-8000-00805F9B34FB}"));
            Assert.Null(Bluetooth.GetDeviceGuid(Guid39));
        }

        [Fact]
        public void GetBluetoothDevices_LeOsServicosLocaisDoRegistro()
        {
            // O Mono lê MONO_REGISTRY_PATH no primeiro uso do registro no processo.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", ArquivoTests.PastaDeTeste("firmwareregistro"));
            using (RegistryKey Chave = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\services\BTHPORT\Parameters\LocalServices\{00001101-0000-1000-8000-00805F9B34FB}\0"))
            {
                Chave.SetValue("ServiceName", "Sensor");
                // These six bytes come back as the same reversed uppercase text GetDeviceToken
                // makes.
                Chave.SetValue("AssocBdAddr", new byte[] { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB });
            }

            BluetoothDevice Dispositivo = Assert.Single(Bluetooth.GetBluetoothDevices());
            Assert.Equal("Sensor", Dispositivo.Name);
            Assert.Equal("AB8967452301", Dispositivo.DeviceId);
        }

        [Fact]
        public void AbrirSerial_SemPortaPedeParaSelecionarUma()
        {
            InvalidOperationException ex = Assert.Throws<InvalidOperationException>(() => new BELMENIA100().AbrirSerial(""));
            Assert.Contains("Selecione uma Porta", ex.Message);
        }

        [Fact]
        public void ConfigPortSerial_DaAAbrirSerialOsValoresDaPorta()
        {
            BELMENIA100 Eletro = new BELMENIA100();
            // The invalid parity name stored here shows up in AbrirSerial's error, so the settings
            // are kept and used when opening.
            Eletro.ConfigPortSerial("115200", "8", "Paridade", "1", "none");

            InvalidOperationException ex = Assert.Throws<InvalidOperationException>(() => Eletro.AbrirSerial("COM1"));
            Assert.Contains("Paridade", ex.Message);
        }

        [Fact]
        public void EnviaComando_ComAPortaFechadaLancaErro()
        {
            Assert.Throws<InvalidOperationException>(() => new BELMENIA100().EnviaComando('I'));
        }

        [Fact]
        public void TrataString_RemoveTodosOsCReLF()
        {
            // CR and LF are removed everywhere, not only at the ends.
            Assert.Equal("uReadyC", new BELMENIA100().TrataString("\r\nuRe\nady\rC\r\n"));
        }
    }
}
