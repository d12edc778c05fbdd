/*
 * Editor subclass that adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace GarroLor.Custom
{
    public class CustomEditor : Editor
    {
        public CustomEditor()
        {

        }
    }
}
