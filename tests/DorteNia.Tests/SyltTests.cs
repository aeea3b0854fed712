using System;
using System.Collections.Concurrent;
using System.IO;
using Xunit;

// I test cambiano variabili d'ambiente del processo: niente esecuzione in parallelo.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorteNia.Tests
{
    public class SyltTests
    {
        private readonly ConcurrentQueue<string> _log = new ConcurrentQueue<string>();

        private static string Json(string nome, string testo)
        {
            string path = Path.Combine(Py.Cartella, nome);
            File.WriteAllText(path, testo);
            return path;
        }

        [Fact]
        public void ScriveELeggeIlTagKaraoke()
        {
            string mp3 = Py.Mp3("canzone.mp3");
            string json = Json("testo.json", "[{\"time\": 1.5, \"text\": \"Ciao\"}, {\"time\": 62.25, \"text\": \"你好 čćž\"}]");
            string jsonOut = Path.Combine(Py.Cartella, "letto.json"), testo = Path.Combine(Py.Cartella, "letto.txt");

            Assert.False(SyltBinWriter.HasKaraokeTag(mp3));
            Assert.True(SyltBinWriter.WriteSylt(mp3, json, _log.Enqueue));
            Assert.True(SyltBinWriter.HasKaraokeTag(mp3));
            string uscita = SyltBinWriter.ReadSylt(mp3, _log.Enqueue, jsonOut, testo);

            Assert.Contains("[00:01.50] Ciao", uscita);
            Assert.Contains("[01:02.25] 你好 čćž", uscita);
            Assert.Equal(new[] { "Ciao", "你好 čćž" }, File.ReadAllLines(testo));
            // Il JSON salvato ha il formato che write accetta: riscritto e riletto dà le stesse righe
            Assert.True(SyltBinWriter.WriteSylt(mp3, jsonOut, _log.Enqueue));
            Assert.Equal(uscita, SyltBinWriter.ReadSylt(mp3, _log.Enqueue));
        }

        [Fact]
        public void CopiaIMetadatiDellOriginale()
        {
            string originale = Py.Mp3("originale.mp3");
            Py.Run("from mutagen.easyid3 import EasyID3\nt = EasyID3(); t['title'] = 'Volare'; t.save('" + originale + "')");
            string mp3 = Py.Mp3("taggato.mp3");

            Assert.True(SyltBinWriter.WriteSylt(mp3, Json("riga.json", "[{\"time\": 0, \"text\": \"Nel blu\"}]"), _log.Enqueue, originale));
            Assert.Equal("Volare", Py.Run("from mutagen.id3 import ID3\nprint(ID3('" + mp3 + "')['TIT2'])"));
        }

        [Fact]
        public void ErroriDelTagKaraoke()
        {
            string mp3 = Py.Mp3("senza_tag.mp3");
            string nonId3 = Json("non_id3.mp3", "non è un MP3");

            Assert.False(SyltBinWriter.WriteSylt(mp3, Path.Combine(Py.Cartella, "manca.json"), _log.Enqueue));
            Assert.Null(SyltBinWriter.ReadSylt(mp3, _log.Enqueue));
            Assert.False(SyltBinWriter.HasKaraokeTag(nonId3));
            Assert.False(SyltBinWriter.HasKaraokeTag(Path.Combine(Py.Cartella, "manca.mp3")));
        }

        [Fact]
        public void InterpreteMancanteVieneSegnalato()
        {
            string prima = Environment.GetEnvironmentVariable("ELIO_PYTHON");
            Environment.SetEnvironmentVariable("ELIO_PYTHON", "/non/esiste/python3");
            try
            {
                Assert.False(SyltBinWriter.WriteSylt("canzone.mp3", "testo.json", _log.Enqueue));
            }
            finally { Environment.SetEnvironmentVariable("ELIO_PYTHON", prima); }
            Assert.Contains(_log, riga => riga.Contains("impossibile avviare l'interprete Python"));
        }
    }
}
