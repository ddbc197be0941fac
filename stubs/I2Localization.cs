// Stand-in for I2 Localization (I2.Loc): the terms' English texts, read from Localization.txt,
// the plain data file that ships beside the build (one "TERM=Text" a line).
using System;
using System.Collections.Generic;
using System.IO;

namespace I2.Loc
{
    public static class ScriptLocalization
    {
        static Dictionary<string, string> terms;

        public static string Get(string term)
        {
            if (terms == null)
            {
                var loaded = new Dictionary<string, string>();
                foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Localization.txt")))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0) loaded[line.Substring(0, eq)] = line.Substring(eq + 1).Replace("\\n", "\n");
                }
                terms = loaded;
            }
            string text;
            return terms.TryGetValue(term, out text) ? text : null;
        }
    }
}
