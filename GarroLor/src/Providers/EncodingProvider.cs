/*
 * Tells AngleSharp to use Windows-1252 for every document, whatever locale it is given.
 */
using AngleSharp.Browser;
using AngleSharp.Text;
using System.Text;

namespace GarroLor.Providers
{
    public class EncodingProvider : IEncodingProvider
    {
        public Encoding Suggest(string locale)
        {
            return TextEncoding.Windows1252;
        }
    }
}
