using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace DorteNia
{
    // =========================================================================
    // SYLT Binary Writer - Logica Python incorporata in C#
    // =========================================================================
    public static class SyltBinWriter
    {
        // Il tag SYLT viene scritto dal backend Python incorporato (sylt_tagger.py, mutagen).
        private static string BackendScript => PythonEnvironment.FindScript("sylt_tagger.py");
        private static string GuideScript => PythonEnvironment.FindScript("guide_generator.py");

        /// <summary>
        /// Scrive il tag SYLT nel MP3 a partire da un JSON sincronizzato.
        /// </summary>
        public static bool WriteSylt(string mp3Path, string jsonPath, Action<string> logCallback, string metaFromMp3 = null)
        {
            try
            {
                string script = BackendScript;
                // A null script path means the script was not found; the method fails without
                // starting a process.
                if (script == null)
                {
                    Log(logCallback, "ERRORE: script sylt_tagger.py non trovato nella cartella py_backend.");
                    return false;
                }

                var args = new StringBuilder();
                args.Append(PythonEnvironment.Quote(script));
                args.Append(" write ");
                args.Append(PythonEnvironment.Quote(mp3Path));
                args.Append(" ");
                args.Append(PythonEnvironment.Quote(jsonPath));
                // Copia i metadati da un MP3 originale, se indicato ed esistente
                if (!string.IsNullOrEmpty(metaFromMp3) && File.Exists(metaFromMp3))
                {
                    args.Append(" --meta-from ");
                    args.Append(PythonEnvironment.Quote(metaFromMp3));
                }

                string stdout;
                // The working directory is the script's folder. The module name selects which
                // interpreter is launched.
                return RunPython(args.ToString(), Path.GetDirectoryName(script), "mutagen", logCallback, out stdout);
            }
            catch (Exception ex)
            {
                Log(logCallback, "ERRORE WriteSylt: " + ex.Message);
                return false;
            }
        }

        public static bool GenerateGuideTrack(string baseMp3, string voceMp3, string outputGuidaMp3, Action<string> logCallback)
        {
            // With no volume given, the guide track uses 15 percent.
            return GenerateGuideTrack(baseMp3, voceMp3, outputGuidaMp3, 15, logCallback);
        }

        /// <summary>
        /// Crea una traccia GUIDA (MP3) a partire da base ed eventuale voce usando il backend Python incorporato.
        /// </summary>
        public static bool GenerateGuideTrack(string baseMp3, string voceMp3, string outputGuidaMp3, int volumePercent, Action<string> logCallback)
        {
            try
            {
                string script = GuideScript;
                if (script == null)
                {
                    Log(logCallback, "ERRORE: script guide_generator.py non trovato nella cartella py_backend.");
                    return false;
                }

                string args = string.Format("{0} {1} {2} {3} {4}",
                    PythonEnvironment.Quote(script),
                    PythonEnvironment.Quote(baseMp3),
                    PythonEnvironment.Quote(voceMp3),
                    PythonEnvironment.Quote(outputGuidaMp3),
                    PythonEnvironment.Quote(volumePercent.ToString()));

                string stdout;
                return RunPython(args, Path.GetDirectoryName(script), "librosa", logCallback, out stdout);
            }
            catch (Exception ex)
            {
                Log(logCallback, "ERRORE GenerateGuideTrack: " + ex.Message);
                return false;
            }
        }

        public static bool HasKaraokeTag(string mp3Path)
        {
            // Controllo lettura rapida del tag header ID3v2: se c'è "SYLT" restituiamo true
            try
            {
                if (string.IsNullOrEmpty(mp3Path) || !File.Exists(mp3Path))
                    return false;

                using (var fs = new FileStream(mp3Path, FileMode.Open, FileAccess.Read))
                {
                    byte[] hdr = new byte[10];
                    if (fs.Read(hdr, 0, 10) != 10)
                        return false;
                    if (hdr[0] != 'I' || hdr[1] != 'D' || hdr[2] != '3')
                        return false;

                    // ID3v2 stores the tag size as a synchsafe integer: only the low 7 bits of
                    // each of the four bytes count, giving 28 bits. For example, bytes 00 00 02 01
                    // give (2 << 7) | 1 = 257 bytes.
                    int tagSize = ((hdr[6] & 0x7F) << 21) | ((hdr[7] & 0x7F) << 14) | ((hdr[8] & 0x7F) << 7) | (hdr[9] & 0x7F);
                    if (tagSize <= 0) return false;
                    // A synchsafe size can reach about 256 MiB, so the buffer is capped at 16 MiB.
                    // A SYLT frame beyond that limit goes unseen and the method returns false.
                    byte[] buf = new byte[Math.Min(tagSize, 16 * 1024 * 1024)];
                    int read = 0;
                    int r;
                    while (read < buf.Length && (r = fs.Read(buf, read, buf.Length - read)) > 0)
                    {
                        read += r;
                    }
                    // The four bytes are matched anywhere in the read tag data, not only at frame
                    // boundaries. The bound i + 3 < read keeps buf[i + 3] inside the bytes
                    // actually read.
                    for (int i = 0; i + 3 < read; i++)
                    {
                        if (buf[i] == 'S' && buf[i + 1] == 'Y' && buf[i + 2] == 'L' && buf[i + 3] == 'T')
                            return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Legge il SYLT da MP3 usando il backend Python incorporato; restituisce l'output del backend, null in caso di errore.
        /// </summary>
        public static string ReadSylt(string mp3Path, Action<string> logCallback, string jsonOut = null, string lyricsOut = null)
        {
            try
            {
                string script = BackendScript;
                if (script == null)
                {
                    Log(logCallback, "ERRORE: script sylt_tagger.py non trovato nella cartella py_backend.");
                    return null;
                }

                // Costruisci argomenti
                var args = new StringBuilder();
                args.Append(PythonEnvironment.Quote(script));
                args.Append(" read ");
                args.Append(PythonEnvironment.Quote(mp3Path));
                if (!string.IsNullOrEmpty(jsonOut))
                {
                    // The JSON output path is positional, so it must follow the MP3 path directly.
                    args.Append(" ");
                    args.Append(PythonEnvironment.Quote(jsonOut));
                }
                if (!string.IsNullOrEmpty(lyricsOut))
                {
                    args.Append(" --lyrics-out ");
                    args.Append(PythonEnvironment.Quote(lyricsOut));
                }

                string stdout;
                if (!RunPython(args.ToString(), Path.GetDirectoryName(script), "mutagen", logCallback, out stdout))
                    return null;

                // On success the result is never null, so null from ReadSylt always means failure.
                return stdout ?? "";
            }
            catch (Exception ex)
            {
                Log(logCallback, "ERRORE ReadSylt: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Avvia l'interprete Python selezionato per la feature corrente e cattura l'output.
        /// Restituisce true quando il processo termina con exit code 0.
        /// </summary>
        private static bool RunPython(string arguments, string workingDirectory, string requiredModule, Action<string> log, out string stdout)
        {
            // The out parameter is assigned first so every return path, including start failures,
            // leaves it set.
            stdout = "";

            var psi = PythonEnvironment.CreateStartInfo(arguments, workingDirectory, requiredModule);

            var outBuffer = new StringBuilder();
            Process proc;
            try
            {
                // Process.Start throws when the chosen interpreter cannot be launched. That case
                // is reported along with the ELIO_PYTHON hint.
                proc = Process.Start(psi);
            }
            catch (Exception exStart)
            {
                Log(log, "ERRORE: impossibile avviare l'interprete Python (" + psi.FileName + "): " + exStart.Message);
                Log(log, "Suggerimento: nessun interprete trovato con il modulo '" + requiredModule + "'. Installalo, oppure imposta ELIO_PYTHON.");
                return false;
            }

            if (proc == null)
            {
                Log(log, "ERRORE: impossibile avviare l'interprete Python: " + psi.FileName);
                return false;
            }

            using (proc)
            {
                using (var outDone = new ManualResetEvent(false))
                using (var errDone = new ManualResetEvent(false))
                {
                    proc.OutputDataReceived += (s, ev) =>
                    {
                        if (ev.Data == null)
                        {
                            outDone.Set();
                            return;
                        }
                        outBuffer.AppendLine(ev.Data);
                        // Standard output is both captured and logged. Standard error is only
                        // logged with an "ERR: " prefix and never reaches stdout.
                        Log(log, ev.Data);
                    };

                    proc.ErrorDataReceived += (s, ev) =>
                    {
                        if (ev.Data == null)
                        {
                            errDone.Set();
                            return;
                        }
                        Log(log, "ERR: " + ev.Data);
                    };

                    proc.BeginOutputReadLine();
                    proc.BeginErrorReadLine();

                    proc.WaitForExit();
                    // Aspetta la chiusura degli streams (senza bloccare a lungo se un handle restasse aperto)
                    outDone.WaitOne(3000);
                    errDone.WaitOne(3000);

                    stdout = outBuffer.ToString();
                    // Success depends only on exit code 0; output text is not inspected.
                    return proc.ExitCode == 0;
                }
            }
        }

        private static void Log(Action<string> log, string message)
        {
            // A null callback silently discards messages.
            if (log != null) log(message);
        }
    }

    /// <summary>
    /// Controllo degli aggiornamenti: legge un manifest leggero e, se esiste una versione più
    /// recente, propone di scaricarla e installarla. Il controllo automatico avviene al massimo
    /// una volta al giorno, in silenzio; quello manuale mostra sempre l'esito.
    /// </summary>
    internal static class UpdateChecker
    {
        private const string MANIFEST_URL = "https://updates.example/downloads/version.txt";

        // Un solo controllo alla volta: evita finestre doppie se due controlli partono insieme
        private static volatile bool _inCorso;

        // Versione corrente, con le parti non impostate a 0
        public static Version Corrente { get { return Normalizza(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version); } }

        // Versioni "A.B.C" senza revisione, "A.B.C.D" altrimenti
        public static string Testo(Version v) { return v.ToString(v.Revision > 0 ? 4 : 3); }

        /// <summary>
        /// Controlla gli aggiornamenti. manuale=true: controlla sempre e mostra l'esito
        /// (anche "hai già l'ultima versione" o un errore di rete). manuale=false: controlla al
        /// massimo una volta al giorno e tace se è già aggiornato o se la rete non c'è.
        /// </summary>
        public static void Controlla(Form owner, bool manuale)
        {
            // At most one check or download runs at a time. The flag is cleared only on the UI
            // thread or when the owner form is gone.
            if (_inCorso) return;
            // Manual checks skip the once-a-day gate.
            if (!manuale && !ETempoDiControllare()) return;

            _inCorso = true;
            if (manuale) owner.Cursor = Cursors.WaitCursor;

            new Thread(() =>
            {
                Version versione = null;
                string url = null;
                try { LeggiManifest(out versione, out url); }
                catch { versione = null; }

                SulThreadDi(owner, delegate
                {
                    // The flag is cleared before Rispondi because ScaricaEInstalla sets it again
                    // for the download.
                    _inCorso = false;
                    if (manuale) owner.Cursor = Cursors.Default;
                    Rispondi(owner, manuale, versione, url);
                });
            }) { IsBackground = true }.Start();
        }

        private static void Rispondi(Form owner, bool manuale, Version versione, string url)
        {
            if (versione == null)
            {
                if (manuale)
                    MessageBox.Show(owner, L.T("Impossibile controllare gli aggiornamenti. Verifica la connessione a Internet e riprova."),
                        "DorteNia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (versione <= Corrente)
            {
                if (manuale)
                    MessageBox.Show(owner, string.Format(L.T("Hai già l'ultima versione ({0})."), Testo(Corrente)),
                        "DorteNia", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (MessageBox.Show(owner, string.Format(L.T("È disponibile una nuova versione di DorteNia ({0}).\r\n\r\nVuoi scaricarla e installarla adesso? Il programma verrà chiuso durante l'aggiornamento."), Testo(versione)),
                    "DorteNia", MessageBoxButtons.YesNo, MessageBoxIcon.Information) != DialogResult.Yes)
                return;
            ScaricaEInstalla(owner, url);
        }

        private static void ScaricaEInstalla(Form owner, string url)
        {
            _inCorso = true;
            owner.Cursor = Cursors.WaitCursor;
            // The same temp file name is reused, so each download overwrites the previous
            // installer.
            string dest = Path.Combine(Path.GetTempPath(), "DorteNia_Setup.exe");
            new Thread(() =>
            {
                string errore = null;
                try
                {
                    using (var wc = NuovoClient(120000)) wc.DownloadFile(url, dest);
                }
                catch (Exception ex) { errore = ex.Message; }

                SulThreadDi(owner, delegate
                {
                    _inCorso = false;
                    owner.Cursor = Cursors.Default;
                    if (errore == null)
                    {
                        try
                        {
                            Process.Start(new ProcessStartInfo(dest) { UseShellExecute = true });
                            // Uscendo si evitano file in uso durante l'aggiornamento
                            System.Windows.Forms.Application.Exit();
                            return;
                        }
                        catch (Exception ex) { errore = ex.Message; }
                    }
                    MessageBox.Show(owner, string.Format(L.T("Impossibile scaricare l'aggiornamento:\r\n{0}"), errore),
                        "DorteNia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                });
            }) { IsBackground = true }.Start();
        }

        private static void LeggiManifest(out Version versione, out string url)
        {
            versione = null;
            url = null;
            string testo;
            // ELIO_UPDATE_URL, when set, replaces the built-in manifest address.
            using (var wc = NuovoClient(15000)) testo = wc.DownloadString(Environment.GetEnvironmentVariable("ELIO_UPDATE_URL") ?? MANIFEST_URL);
            // Each line is parsed as key=value. Trim drops the '\r' of CRLF line endings. Lines
            // with no '=' or a leading '=' are skipped. A later duplicate key overwrites the
            // earlier one.
            foreach (string riga in testo.Split('\n'))
            {
                int eq = riga.IndexOf('=');
                if (eq <= 0) continue;
                string chiave = riga.Substring(0, eq).Trim().ToLowerInvariant();
                string valore = riga.Substring(eq + 1).Trim();
                if (chiave == "version") versione = Normalizza(new Version(valore));
                else if (chiave == "url") url = valore;
            }
            Uri u;
            // The manifest is accepted only with a version and an absolute https URL. Anything
            // else throws, and Controlla handles that as a network failure, which stays silent in
            // automatic mode.
            if (versione == null || !Uri.TryCreate(url, UriKind.Absolute, out u) || u.Scheme != Uri.UriSchemeHttps)
                throw new InvalidDataException("version.txt non valido");
        }

        private static System.Net.WebClient NuovoClient(int timeoutMs)
        {
            // A value of 0 means the system default and is left alone. Otherwise TLS 1.2 is added
            // with OR, keeping the protocols already enabled.
            if (System.Net.ServicePointManager.SecurityProtocol != 0) // con 0 resta il default del sistema
                System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;
            var wc = new ClientConTimeout(timeoutMs);
            wc.Encoding = Encoding.UTF8;   // indipendente dalla codepage del sistema
            // Caching is bypassed so the manifest and installer are always fetched fresh.
            wc.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
            wc.Headers[System.Net.HttpRequestHeader.UserAgent] = "DorteNia/" + Testo(Corrente);
            return wc;
        }

        // Porta a 0 le parti a -1 (Version usa -1 come "non impostata") e le rende confrontabili
        private static Version Normalizza(Version v)
        {
            return new Version(Math.Max(0, v.Major), Math.Max(0, v.Minor), Math.Max(0, v.Build), Math.Max(0, v.Revision));
        }

        // All'avvio i controlli automatici partono al massimo una volta al giorno;
        // il "controlla ora" non passa di qui ed è sempre immediato.
        private static bool ETempoDiControllare()
        {
            try
            {
                string f = Path.Combine(Program.AppDataDir(), "update-check.txt");
                string oggi = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                if (File.Exists(f) && File.ReadAllText(f).Trim() == oggi)
                    return false;
                // The date is written before any network request, so a failed automatic check
                // still counts for today. Any file error falls through and allows the check.
                File.WriteAllText(f, oggi);
            }
            catch { }
            return true;
        }

        // I callback escono da un thread di lavoro: li riporta sul thread dell'interfaccia.
        private static void SulThreadDi(Form owner, MethodInvoker azione)
        {
            // If the form is disposed or BeginInvoke throws, the callback never runs. The busy
            // flag is cleared here so later checks are not blocked forever.
            try { if (!owner.IsDisposed) owner.BeginInvoke(azione); else _inCorso = false; }
            catch (InvalidOperationException) { _inCorso = false; }
        }

        // WebClient con un timeout impostato, per non restare bloccati a lungo se la rete non risponde.
        private sealed class ClientConTimeout : System.Net.WebClient
        {
            private readonly int _timeoutMs;
            public ClientConTimeout(int timeoutMs) { _timeoutMs = timeoutMs; }
            protected override System.Net.WebRequest GetWebRequest(Uri address)
            {
                var req = base.GetWebRequest(address);
                // GetWebRequest can return null, so the timeout is set only on a real request.
                if (req != null) req.Timeout = _timeoutMs;
                return req;
            }
        }
    }
}
