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
