/*
 * Holds global localization state and looks up text from it. Localization keeps a function that
 * names a language, plus a table of ResourceManagers keyed by language name. Resolve calls that
 * function on every lookup and falls back to the "en" entry. Both must be set up first: with no
 * resolver the call throws, and an unknown language with no "en" entry throws
 * KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Resources;

namespace Quaretix.Installer.Bootstrap
{
    static class Localization
    {
        internal static Func<string> LanguageResolver;
        internal static readonly Dictionary<string, ResourceManager> Resources = new Dictionary<string, ResourceManager>();

        public static void SetLanguageResolver(Func<string> resolver)
        {
            LanguageResolver = resolver;
        }

        public static void SetResource(string language, Type resources)
        {
            // Registering a language a second time replaces its earlier manager.
            Resources[language] = new ResourceManager(resources);
        }
    }
}

namespace Quaretix.Installer.Bootstrap.Utils
{
    static class LocalizationResolver
    {
        /// <summary>
        /// The text of key in the language that the resolver names, else in English.
        /// </summary>
        public static string Resolve(string key)
        {
            ResourceManager resources;
            // The resolver runs on each call, so a change of language applies to the next lookup.
            if (!Localization.Resources.TryGetValue(Localization.LanguageResolver(), out resources))
                resources = Localization.Resources["en"];
            return resources.GetString(key);
        }
    }
}
