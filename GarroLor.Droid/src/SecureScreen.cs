/*
 * Forwards both screen-capture calls to the activity stored in MainActivity.Instance, which
 * MainActivity's OnCreate sets. Called before that, they throw NullReferenceException.
 */
using GarroLor.Droid;
using GarroLor.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(SecureScreen))]
namespace GarroLor.Droid
{
    public class SecureScreen : ISecureScreen
    {
        public void SetSecure() => MainActivity.Instance.SetSecure();

        public void ClearSecure() => MainActivity.Instance.ClearSecure();
    }
}
