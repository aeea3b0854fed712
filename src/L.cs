using System;
using System.Collections.Generic;
using System.Globalization;

namespace DorteNia
{
    /// <summary>
    /// Testi dell'interfaccia: la chiave è il testo italiano, la lingua viene dalla cultura dell'interfaccia del sistema.
    /// </summary>
    internal static class L
    {
        public static Lng Lingua = DaCultura(CultureInfo.CurrentUICulture);

        // Per ogni testo italiano: en, de, es, zh, hr, sl (nell'ordine di Lng)
        internal static readonly Dictionary<string, string[]> Testi = new Dictionary<string, string[]>
        {
            ["Impossibile controllare gli aggiornamenti. Verifica la connessione a Internet e riprova."] = new[] {
                "Unable to check for updates. Check your Internet connection and try again.",
                "Es konnte nicht nach Updates gesucht werden. Prüfen Sie die Internetverbindung und versuchen Sie es erneut.",
                "No se pueden buscar actualizaciones. Comprueba la conexión a Internet e inténtalo de nuevo.",
                "无法检查更新。请检查网络连接后重试。",
                "Nije moguće provjeriti ažuriranja. Provjerite internetsku vezu i pokušajte ponovno.",
                "Posodobitev ni mogoče preveriti. Preverite internetno povezavo in poskusite znova." },
            ["Hai già l'ultima versione ({0})."] = new[] { "You already have the latest version ({0}).", "Sie haben bereits die neueste Version ({0}).",
                "Ya tienes la última versión ({0}).", "已是最新版本（{0}）。", "Već imate najnoviju verziju ({0}).", "Že imate najnovejšo različico ({0})." },
            ["È disponibile una nuova versione di DorteNia ({0}).\r\n\r\nVuoi scaricarla e installarla adesso? Il programma verrà chiuso durante l'aggiornamento."] = new[] {
                "A new version of DorteNia is available ({0}).\r\n\r\nDownload and install it now? The program will close during the update.",
                "Eine neue Version von DorteNia ist verfügbar ({0}).\r\n\r\nJetzt herunterladen und installieren? Das Programm wird während des Updates geschlossen.",
                "Hay una nueva versión de DorteNia ({0}).\r\n\r\n¿Descargarla e instalarla ahora? El programa se cerrará durante la actualización.",
                "DorteNia 有新版本（{0}）。\r\n\r\n现在下载并安装吗？更新期间程序将关闭。",
                "Dostupna je nova verzija programa DorteNia ({0}).\r\n\r\nPreuzeti je i instalirati sada? Program će se zatvoriti tijekom ažuriranja.",
                "Na voljo je nova različica programa DorteNia ({0}).\r\n\r\nJo želite prenesti in namestiti zdaj? Program se bo med posodobitvijo zaprl." },
            ["Impossibile scaricare l'aggiornamento:\r\n{0}"] = new[] { "Unable to download the update:\r\n{0}", "Das Update konnte nicht heruntergeladen werden:\r\n{0}",
                "No se puede descargar la actualización:\r\n{0}", "无法下载更新：\r\n{0}", "Nije moguće preuzeti ažuriranje:\r\n{0}", "Posodobitve ni mogoče prenesti:\r\n{0}" },
            ["Scrivi tag karaoke..."] = new[] { "Write karaoke tag...", "Karaoke-Tag schreiben...", "Escribir etiqueta karaoke...", "写入卡拉OK标签...", "Zapiši karaoke oznaku...", "Zapiši karaoke oznako..." },
            ["Leggi tag karaoke..."] = new[] { "Read karaoke tag...", "Karaoke-Tag lesen...", "Leer etiqueta karaoke...", "读取卡拉OK标签...", "Pročitaj karaoke oznaku...", "Preberi karaoke oznako..." },
            ["Crea traccia guida..."] = new[] { "Create guide track...", "Führungsspur erstellen...", "Crear pista guía...", "创建导唱音轨...", "Izradi vodeću traku...", "Ustvari vodilno sled..." },
            ["Volume voce (%)"] = new[] { "Voice volume (%)", "Stimmlautstärke (%)", "Volumen de la voz (%)", "人声音量 (%)", "Glasnoća glasa (%)", "Glasnost glasu (%)" },
            ["Controlla aggiornamenti"] = new[] { "Check for updates", "Nach Updates suchen", "Buscar actualizaciones", "检查更新", "Provjeri ažuriranja", "Preveri posodobitve" },
            ["Scegli l'MP3"] = new[] { "Choose the MP3", "MP3 auswählen", "Elige el MP3", "选择 MP3", "Odaberite MP3", "Izberite MP3" },
            ["Scegli il JSON sincronizzato"] = new[] { "Choose the synchronized JSON", "Synchronisiertes JSON auswählen", "Elige el JSON sincronizado", "选择同步 JSON",
                "Odaberite sinkronizirani JSON", "Izberite sinhronizirani JSON" },
            ["MP3 originale per i metadati (Annulla = nessuno)"] = new[] { "Original MP3 for the metadata (Cancel = none)", "Original-MP3 für die Metadaten (Abbrechen = keine)",
                "MP3 original para los metadatos (Cancelar = ninguno)", "提供元数据的原始 MP3（取消 = 无）", "Izvorni MP3 za metapodatke (Odustani = nijedan)", "Izvirni MP3 za metapodatke (Prekliči = noben)" },
            ["Nessun tag karaoke in questo MP3."] = new[] { "This MP3 has no karaoke tag.", "Dieses MP3 hat kein Karaoke-Tag.", "Este MP3 no tiene etiqueta karaoke.",
                "此 MP3 没有卡拉OK标签。", "Ovaj MP3 nema karaoke oznaku.", "Ta MP3 nima karaoke oznake." },
            ["Salva il JSON (Annulla = salta)"] = new[] { "Save the JSON (Cancel = skip)", "JSON speichern (Abbrechen = überspringen)", "Guardar el JSON (Cancelar = omitir)",
                "保存 JSON（取消 = 跳过）", "Spremi JSON (Odustani = preskoči)", "Shrani JSON (Prekliči = preskoči)" },
            ["Salva il testo (Annulla = salta)"] = new[] { "Save the lyrics (Cancel = skip)", "Liedtext speichern (Abbrechen = überspringen)", "Guardar la letra (Cancelar = omitir)",
                "保存歌词（取消 = 跳过）", "Spremi tekst (Odustani = preskoči)", "Shrani besedilo (Prekliči = preskoči)" },
            ["Scegli la base"] = new[] { "Choose the backing track", "Playback auswählen", "Elige la base", "选择伴奏", "Odaberite matricu", "Izberite podlago" },
            ["Scegli la voce (Annulla = nessuna)"] = new[] { "Choose the vocals (Cancel = none)", "Gesang auswählen (Abbrechen = keiner)", "Elige la voz (Cancelar = ninguna)",
                "选择人声（取消 = 无）", "Odaberite vokal (Odustani = nijedan)", "Izberite vokal (Prekliči = brez)" },
            ["Salva la traccia guida"] = new[] { "Save the guide track", "Führungsspur speichern", "Guardar la pista guía", "保存导唱音轨", "Spremi vodeću traku", "Shrani vodilno sled" },
            ["Operazione completata."] = new[] { "Operation completed.", "Vorgang abgeschlossen.", "Operación completada.", "操作完成。", "Operacija dovršena.", "Operacija končana." },
            ["Operazione non riuscita."] = new[] { "Operation failed.", "Vorgang fehlgeschlagen.", "La operación ha fallado.", "操作失败。", "Operacija nije uspjela.", "Operacija ni uspela." },
        };

        public static string T(string it)
        {
            string[] t;
            return Lingua == Lng.It || !Testi.TryGetValue(it, out t) ? it : t[(int)Lingua - 1];
        }

        // it en de es zh hr sl; ogni altra lingua -> inglese
        internal static Lng DaCultura(CultureInfo cultura)
        {
            Lng lingua;
            return Enum.TryParse(cultura.TwoLetterISOLanguageName, true, out lingua) ? lingua : Lng.En;
        }
    }
}
