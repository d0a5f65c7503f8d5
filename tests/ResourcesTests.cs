/*
 * Checks that each neutral-language resource string has a German text with the same set of
 * numbered placeholders. Update scripts and the database version are exempt from this check. The
 * version is also checked to resolve through the German culture.
 */
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;

namespace DiversityGazetteer.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void GermanTextsReplaceTheEnglishOnesWithTheSamePlaceholders()
        {
            // the language switch sets the UI culture that Properties.Resources reads
            ResourceManager manager = Properties.Resources.ResourceManager;
            CultureInfo german = new CultureInfo("de-DE");
            ResourceSet english = manager.GetResourceSet(CultureInfo.InvariantCulture, true, false);
            // With tryParents false, only texts stored for the neutral German culture come back,
            // so a missing translation yields null instead of the English fallback.
            ResourceSet germanOnly = manager.GetResourceSet(german.Parent, true, false);
            foreach (DictionaryEntry entry in english)
            {
                string name = entry.Key.ToString();
                if (name.StartsWith("DiversityGazetteerUpdate_") || name == "DatabaseVersion")
                    continue;
                string text = germanOnly.GetString(name);
                Assert.True(text != null, name + " has no German text");
                // Comparing sorted distinct lists means placeholder order and repetition do not
                // matter, so "{1} of {0}" matches "{0} of {1}".
                Assert.Equal(Placeholders((string)entry.Value), Placeholders(text));
            }
            Assert.Equal("01.00.34", manager.GetString("DatabaseVersion", german));
        }

        private static string[] Placeholders(string text)
        {
            return Regex.Matches(text, @"\{\d+\}").Cast<Match>().Select(m => m.Value).Distinct().OrderBy(s => s).ToArray();
        }
    }
}
