/*
 * Turns a text string into an in-memory stream of its bytes, encoded with Windows code page 1252
 * rather than UTF-8.
 */
using System;
using System.IO;
using System.Text;

namespace GarroLor.Functions
{
    public static class SharedFunctions
    {
        public static Stream GetStreamPdfBoleto(string htmlText)
        {
            try
            {
                // Characters that code page 1252 cannot represent follow the encoding's default
                // fallback behaviour.
                return new MemoryStream(Encoding.GetEncoding(1252).GetBytes(htmlText));
            }
            catch (Exception ex)
            {

                throw ex;    
            }
        }

    }
}
