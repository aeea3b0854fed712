using System;
using System.Collections.Concurrent;
using Xunit;

// I test cambiano variabili d'ambiente del processo: niente esecuzione in parallelo.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorteNia.Tests
{
    public class SyltTests
    {
        [Fact]
        public void InterpreteMancanteVieneSegnalato()
        {
            string prima = Environment.GetEnvironmentVariable("ELIO_PYTHON");
            var log = new ConcurrentQueue<string>();
            Environment.SetEnvironmentVariable("ELIO_PYTHON", "/non/esiste/python3");
            try
            {
                Assert.False(SyltBinWriter.WriteSylt("canzone.mp3", "testo.json", log.Enqueue));
            }
            finally { Environment.SetEnvironmentVariable("ELIO_PYTHON", prima); }
            Assert.Contains(log, riga => riga.Contains("impossibile avviare l'interprete Python"));
        }
    }
}
