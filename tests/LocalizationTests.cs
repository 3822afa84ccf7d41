/*
 * Checks language lookup. The test registers the resolver and the resource sets, then changes the
 * thread's UI culture. "cs-CZ" gives "cs", which yields the Czech text. "fr-FR" gives "fr", which
 * isn't registered, so the English text comes back. Localization's tables are static, so
 * registering again only replaces entries.
 */
using System.Globalization;
using System.Threading;
using Quaretix.Installer.Bootstrap.Properties;
using Quaretix.Installer.Bootstrap.Utils;
using Xunit;

namespace Quaretix.Installer.Bootstrap.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void ResolvesTheUiLanguageElseEnglish()
        {
            // Registered as App's constructor registers them.
            Localization.SetLanguageResolver(() => Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
            // "en" must be registered, because it is the fallback for any language that isn't.
            Localization.SetResource("en", typeof(Resources));
            Localization.SetResource("cs", typeof(CZ_Resources));
            Localization.SetResource("de", typeof(DE_Resources));
            Localization.SetResource("es", typeof(ES_Resources));
            Localization.SetResource("ru", typeof(RU_Resources));
            Localization.SetResource("sk", typeof(SK_Resources));
            Localization.SetResource("ja", typeof(JA_Resources));

            var culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("cs-CZ");
                Assert.Equal("Chyba", LocalizationResolver.Resolve("ErrorString"));
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
                Assert.Equal("Error", LocalizationResolver.Resolve("ErrorString"));
            }
            finally
            {
                // Restoring the culture keeps this change from reaching later tests on the same
                // thread.
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }
    }
}
