/*
 * Declares one asynchronous PDF-writing method that takes three strings and yields a string when
 * awaited.
 */
using System.Threading.Tasks;

namespace GarroLor.Interfaces
{
    public interface IAppPdfGenerator
    {
        #region Methods

        Task<string> PdfWriter(string titulo, string conteudo, string nomePdf);

        #endregion
    }
}
