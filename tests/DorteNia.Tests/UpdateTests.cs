using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Xunit;

namespace DorteNia.Tests
{
    public class UpdateTests
    {
        private static object Invoca(string metodo, object[] argomenti)
        {
            try { return typeof(UpdateChecker).GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, argomenti); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        // Serve version.txt da un HttpListener su 127.0.0.1 e lo fa leggere a UpdateChecker tramite ELIO_UPDATE_URL.
        private static object[] Manifest(string testo)
        {
            var libera = new TcpListener(IPAddress.Loopback, 0);
            libera.Start();
            string indirizzo = "http://127.0.0.1:" + ((IPEndPoint)libera.LocalEndpoint).Port + "/";
            libera.Stop();
            using (var server = new HttpListener())
            {
                server.Prefixes.Add(indirizzo);
                server.Start();
                server.BeginGetContext(ar =>
                {
                    var risposta = server.EndGetContext(ar).Response;
                    byte[] corpo = Encoding.UTF8.GetBytes(testo);
                    risposta.OutputStream.Write(corpo, 0, corpo.Length);
                    risposta.Close();
                }, null);
                Environment.SetEnvironmentVariable("ELIO_UPDATE_URL", indirizzo + "version.txt");
                try
                {
                    var argomenti = new object[2];
                    Invoca("LeggiManifest", argomenti);
                    return argomenti;
                }
                finally { Environment.SetEnvironmentVariable("ELIO_UPDATE_URL", null); }
            }
        }

        [Fact]
        public void LeggeIlManifest()
        {
            object[] letto = Manifest("version=9.9.9\nurl=https://localhost/DorteNia_Setup.exe\n");
            Assert.Equal(new Version(9, 9, 9, 0), letto[0]);
            Assert.Equal("https://localhost/DorteNia_Setup.exe", letto[1]);
        }

        [Fact]
        public void RifiutaManifestNonValidi()
        {
            Assert.Throws<InvalidDataException>(() => Manifest("version=9.9.9\nurl=http://localhost/DorteNia_Setup.exe"));
            Assert.Throws<InvalidDataException>(() => Manifest("url=https://localhost/DorteNia_Setup.exe"));
        }

        [Fact]
        public void ControlloAutomaticoUnaVoltaAlGiorno()
        {
            string prima = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Py.Cartella, Guid.NewGuid().ToString()));
            try
            {
                Assert.True((bool)Invoca("ETempoDiControllare", null));
                Assert.False((bool)Invoca("ETempoDiControllare", null));
            }
            finally { Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", prima); }
        }
    }
}
