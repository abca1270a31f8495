using System.Linq;

namespace IxmelorUtils
{
    /// <summary>
    /// Names and paths may hold ASCII letters, digits, spaces and a fixed set of punctuation; wide characters fail.
    /// </summary>
    public class IxmelorValidCharCheck
    {
        private const string ValidPunctuation = "$%'-_@~`!(){}^#&,;+=][.";

        public string InvalidCharactersMsg
        {
            get
            {
                return "Valid characters are the letters A-Z and a-z, the digits 0-9, space and " +
                       "$ % ' - _ @ ~ ` ! ( ) { } ^ # & , ; + = ] [ . (wide characters are not allowed)";
            }
        }

        public bool CheckValidAndWideCharacters(string text)
        {
            return text.All(c => (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == ' ' ||
                                 ValidPunctuation.IndexOf(c) >= 0);
        }
    }
}
