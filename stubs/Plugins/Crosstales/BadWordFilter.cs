// Stand-in for Crosstales Bad Word Filter's BadWordFilter: finds the providers' words in a text as whole words, ignoring case.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Crosstales.BadWord
{
    public class BadWordFilter
    {
        private readonly List<BadWordProvider> _Providers = new List<BadWordProvider>();
        private Regex _Pattern;

        public string ReplaceCharacters;
        public bool SimpleCheck;
        public string MarkPrefix;
        public string MarkPostfix;

        public BadWordFilter(List<BadWordProvider> badWordProviderLTR, List<BadWordProvider> badWordProviderRTL, string replaceCharacters, bool simpleCheck, string markPrefix, string markPostfix)
        {
            if (badWordProviderLTR != null) _Providers.AddRange(badWordProviderLTR.Where(p => p != null));
            if (badWordProviderRTL != null) _Providers.AddRange(badWordProviderRTL.Where(p => p != null));
            ReplaceCharacters = replaceCharacters;
            SimpleCheck = simpleCheck;
            MarkPrefix = markPrefix;
            MarkPostfix = markPostfix;
        }

        /// <summary>True once every provider has loaded its words.</summary>
        public bool Ready()
        {
            return _Providers.All(p => p.isReady);
        }

        /// <summary>The distinct bad words found in the text.</summary>
        public List<string> GetAll(string text)
        {
            List<string> result = new List<string>();
            if (string.IsNullOrEmpty(text) || !Ready())
            {
                return result;
            }
            if (_Pattern == null)
            {
                IEnumerable<string> words = _Providers.SelectMany(p => p.Words).Distinct().Select(Regex.Escape);
                _Pattern = new Regex(@"\b(" + string.Join("|", words) + @")\b", RegexOptions.IgnoreCase);
            }
            foreach (Match match in _Pattern.Matches(text))
            {
                if (!result.Contains(match.Value, System.StringComparer.OrdinalIgnoreCase))
                {
                    result.Add(match.Value);
                }
            }
            return result;
        }
    }
}
