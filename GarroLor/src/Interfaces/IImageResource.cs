/*
 * Declares a lookup that returns a Xamarin.Forms Size for a named file.
 */
using Xamarin.Forms;

namespace GarroLor.Interfaces
{
    public interface IImageResource
    {
        #region Methods

        Size GetSize(string fileName);
        #endregion
    }
}
