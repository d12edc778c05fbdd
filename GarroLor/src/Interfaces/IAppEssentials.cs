/*
 * Declares vibration and clipboard operations; clipboard writes return nothing, while reading the
 * clipboard must be awaited.
 */
using System.Threading.Tasks;

namespace GarroLor.Interfaces
{
    public interface IAppEssentials
    {

        #region Vibrate Control

        /// <summary>
        /// The duration is given in milliseconds as a long.
        /// </summary>
        void Vibrate(long milliseconds);

        #endregion

        #region Clipboard Control

        void ClipboardSet(string value);

        void ClipBoardPixSet(string value);

        Task<string> ClipboardGet();

        #endregion
    }
}
