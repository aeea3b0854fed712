using System.Diagnostics;
using System.IO;
using Xunit;

namespace DorteNia.Tests
{
    // Prepara e misura i file audio dei test con il Python di sistema (numpy, soundfile, mutagen).
    internal static class Py
    {
        public static string Run(string codice)
        {
            var psi = new ProcessStartInfo("/usr/bin/python3", "-c \"import numpy as np, soundfile as sf\n" + codice + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var p = Process.Start(psi))
            {
                string uscita = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                return uscita.Trim();
            }
        }

        // Un MP3 di un secondo: un tono a 440 Hz di ampiezza data (0 = silenzio).
        public static string Mp3(string nome, double ampiezza = 0, int rate = 22050)
        {
            string path = Path.Combine(Cartella, nome);
            Run(string.Format("sf.write('{0}', {1} * np.sin(2 * np.pi * 440 * np.arange({2}) / {2}), {2}, format='MP3')",
                path, ampiezza.ToString(System.Globalization.CultureInfo.InvariantCulture), rate));
            return path;
        }

        public static readonly string Cartella = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "DorteNiaTest" + Process.GetCurrentProcess().Id)).FullName;
    }
}
