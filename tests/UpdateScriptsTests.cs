/*
 * Walks the embedded update scripts in key order and checks that they form an unbroken chain from
 * version 000100 to the DatabaseVersion resource. It also checks that each script names its target
 * version and parses as T-SQL without errors.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Xunit;

namespace DiversityGazetteer.Tests
{
    public class UpdateScriptsTests
    {
        [Fact]
        public void UpdateScriptsLeadWithoutGapToTheDatabaseVersionAndParse()
        {
            // read as Gazetteer.UpdateDatabase reads them
            Dictionary<string, string> updates = new Dictionary<string, string>();
            // With tryParents true, the en-US lookup falls back to the neutral resources that hold
            // the scripts.
            ResourceSet statements = Properties.Resources.ResourceManager.GetResourceSet(new CultureInfo("en-US"), true, true);
            foreach (DictionaryEntry entry in statements)
            {
                if (entry.Value is string && entry.Key.ToString().StartsWith("DiversityGazetteerUpdate_"))
                    updates.Add(entry.Key.ToString(), entry.Value.ToString());
            }
            string version = "000100";
            string target = Properties.Resources.DatabaseVersion.Replace(".", "");
            TSql160Parser parser = new TSql160Parser(false);
            foreach (KeyValuePair<string, string> update in updates.OrderBy(u => u.Key))
            {
                // The start version is the second underscore-separated part of the key and the
                // target is the fourth, so the next script in key order must start where this one
                // ended.
                string[] parts = update.Key.Split('_');
                Assert.Equal(version, parts[1]);
                version = parts[3];
                // each script leaves dbo.Version() at its own target
                Assert.Contains(string.Format("'{0}.{1}.{2}'", version.Substring(0, 2), version.Substring(2, 2), version.Substring(4, 2)), update.Value);
                IList<ParseError> errors;
                parser.Parse(new StringReader(update.Value), out errors);
                Assert.True(errors.Count == 0, update.Key + ": " + string.Join("; ", errors.Select(e => e.Line + ": " + e.Message)));
            }
            Assert.Equal(target, version);
        }
    }
}
