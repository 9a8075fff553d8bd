using System.Text;

namespace LPtoPF.Security
{
    /// <summary>
    /// The symmetric cipher that Load Planning stores the PowerFab user and password with in the
    /// request file: each character is XORed with the key, so applying it twice gives the original.
    /// </summary>
    public static class Security
    {
        private const string key = "nortavan.DesignData";

        public static string EncryptOrDecrypt(string text)
        {
            StringBuilder result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                result.Append((char)(text[i] ^ key[i % key.Length]));
            }
            return result.ToString();
        }
    }
}
