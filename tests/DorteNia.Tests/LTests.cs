using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

namespace DorteNia.Tests
{
    public class LTests
    {
        [Fact]
        public void TraduceNellaLinguaCorrente()
        {
            Lng prima = L.Lingua;
            L.Lingua = L.DaCultura(new CultureInfo("de-DE"));
            Assert.Equal("Sie haben bereits die neueste Version ({0}).", L.T("Hai già l'ultima versione ({0})."));
            L.Lingua = L.DaCultura(new CultureInfo("it-IT"));
            Assert.Equal("Hai già l'ultima versione ({0}).", L.T("Hai già l'ultima versione ({0})."));
            L.Lingua = prima;
            Assert.Equal(Lng.En, L.DaCultura(new CultureInfo("fr-FR")));
        }

        [Fact]
        public void OgniTraduzioneTieneSegnapostoEACapo()
        {
            foreach (var voce in L.Testi)
            {
                Assert.Equal(6, voce.Value.Length);
                foreach (string t in voce.Value)
                    Assert.Equal(Regex.Matches(voce.Key, @"\{0\}|\r\n").Count, Regex.Matches(t, @"\{0\}|\r\n").Count);
            }
        }
    }
}
