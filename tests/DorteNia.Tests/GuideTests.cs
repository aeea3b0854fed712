using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using Xunit;

namespace DorteNia.Tests
{
    public class GuideTests
    {
        private readonly ConcurrentQueue<string> _log = new ConcurrentQueue<string>();

        private double Guida(string baseMp3, string voce, int volume)
        {
            string guida = Path.Combine(Py.Cartella, "guida" + volume + ".mp3");
            Assert.True(SyltBinWriter.GenerateGuideTrack(baseMp3, voce, guida, volume, _log.Enqueue));
            return double.Parse(Py.Run("d, sr = sf.read('" + guida + "'); print(np.sqrt((d ** 2).mean()))"), CultureInfo.InvariantCulture);
        }

        [Fact]
        public void LaVoceSegueIlVolume()
        {
            // Base muta a 44100 Hz, voce (un tono) a 22050 Hz: ricampionata sulla base
            string baseMp3 = Py.Mp3("base.mp3", 0, 44100), voce = Py.Mp3("voce.mp3", 0.5);
            double forte = Guida(baseMp3, voce, 50), piano = Guida(baseMp3, voce, 10);

            Assert.True(piano > 0.01, "la voce manca: " + piano);
            Assert.True(forte > 3 * piano, forte + " contro " + piano);
        }

        [Fact]
        public void BaseMancante()
        {
            Assert.False(SyltBinWriter.GenerateGuideTrack(Path.Combine(Py.Cartella, "manca.mp3"), "", Path.Combine(Py.Cartella, "g.mp3"), 15, _log.Enqueue));
        }
    }
}
