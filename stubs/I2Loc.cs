// Stand-in for the I2 Localization plug-in (I2.Loc): a term's English text, read from the
// resource I2Languages ({"TERM": "text", ...}).
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class ScriptLocalization
    {
        static Dictionary<string, string> terms;

        public static string Get(string term)
        {
            terms ??= JsonSerializer.Deserialize<Dictionary<string, string>>(Resources.Load<TextAsset>("I2Languages").text);
            return terms.GetValueOrDefault(term);
        }
    }
}
