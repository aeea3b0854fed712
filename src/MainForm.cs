using System;
using System.Threading;
using System.Windows.Forms;

namespace DorteNia
{
    /// <summary>
    /// Finestra principale: tag karaoke (scrivi/leggi), traccia guida, aggiornamenti e il log del backend.
    /// </summary>
    internal sealed class MainForm : Form
    {
        private readonly NumericUpDown _volume = new NumericUpDown { Minimum = 0, Maximum = 100, Value = 15, Width = 60 };
        private readonly TextBox _log = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill };

        public MainForm()
        {
            Text = "DorteNia";
            Width = 760;
            Height = 480;
            var comandi = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            comandi.Controls.Add(Pulsante("Scrivi tag karaoke...", ScriviTag));
            comandi.Controls.Add(Pulsante("Leggi tag karaoke...", LeggiTag));
            comandi.Controls.Add(Pulsante("Crea traccia guida...", CreaGuida));
            comandi.Controls.Add(new Label { Text = L.T("Volume voce (%)"), AutoSize = true, Anchor = AnchorStyles.Left });
            comandi.Controls.Add(_volume);
            comandi.Controls.Add(Pulsante("Controlla aggiornamenti", () => UpdateChecker.Controlla(this, true)));
            Controls.Add(_log);
            Controls.Add(comandi);
            Shown += (s, e) => UpdateChecker.Controlla(this, false);
        }

        private Button Pulsante(string testo, Action azione)
        {
            var b = new Button { Text = L.T(testo), AutoSize = true };
            b.Click += (s, e) => azione();
            return b;
        }

        private void ScriviTag()
        {
            string mp3 = Scegli(new OpenFileDialog(), "Scegli l'MP3", "MP3|*.mp3");
            if (mp3 == null) return;
            string json = Scegli(new OpenFileDialog(), "Scegli il JSON sincronizzato", "JSON|*.json");
            if (json == null) return;
            string meta = Scegli(new OpenFileDialog(), "MP3 originale per i metadati (Annulla = nessuno)", "MP3|*.mp3");
            Esegui(log => SyltBinWriter.WriteSylt(mp3, json, log, meta));
        }

        private void LeggiTag()
        {
            string mp3 = Scegli(new OpenFileDialog(), "Scegli l'MP3", "MP3|*.mp3");
            if (mp3 == null) return;
            if (!SyltBinWriter.HasKaraokeTag(mp3))
            {
                Scrivi(L.T("Nessun tag karaoke in questo MP3."));
                return;
            }
            string json = Scegli(new SaveFileDialog(), "Salva il JSON (Annulla = salta)", "JSON|*.json");
            string testo = Scegli(new SaveFileDialog(), "Salva il testo (Annulla = salta)", "TXT|*.txt");
            Esegui(log => SyltBinWriter.ReadSylt(mp3, log, json, testo) != null);
        }

        private void CreaGuida()
        {
            string baseMp3 = Scegli(new OpenFileDialog(), "Scegli la base", "MP3|*.mp3");
            if (baseMp3 == null) return;
            string voce = Scegli(new OpenFileDialog(), "Scegli la voce (Annulla = nessuna)", "MP3|*.mp3");
            string guida = Scegli(new SaveFileDialog(), "Salva la traccia guida", "MP3|*.mp3");
            if (guida == null) return;
            int volume = (int)_volume.Value;
            Esegui(log => SyltBinWriter.GenerateGuideTrack(baseMp3, voce, guida, volume, log));
        }

        private string Scegli(FileDialog dialogo, string titolo, string filtro)
        {
            using (dialogo)
            {
                dialogo.Title = L.T(titolo);
                dialogo.Filter = filtro;
                return dialogo.ShowDialog(this) == DialogResult.OK ? dialogo.FileName : null;
            }
        }

        // Il lavoro gira fuori dal thread dell'interfaccia, come in UpdateChecker.
        private void Esegui(Func<Action<string>, bool> lavoro)
        {
            new Thread(() =>
            {
                bool ok = lavoro(Scrivi);
                Scrivi(L.T(ok ? "Operazione completata." : "Operazione non riuscita."));
            }) { IsBackground = true }.Start();
        }

        // Le righe arrivano anche dai thread di lavoro: le riporta sul thread dell'interfaccia.
        private void Scrivi(string riga)
        {
            try { BeginInvoke((MethodInvoker)delegate { _log.AppendText(riga + Environment.NewLine); }); }
            catch (InvalidOperationException) { }
        }
    }
}
