/*
 * Gives shared code the device's vibration and clipboard, all through Xamarin.Essentials.
 */
using System;
using System.Threading.Tasks;
using GarroLor.Droid;
using GarroLor.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(AppEssentials))]
namespace GarroLor.Droid
{
    public class AppEssentials : IAppEssentials
    {
        #region Vibrate Control

        public void Vibrate(long milliseconds) => Vibration.Vibrate(TimeSpan.FromMilliseconds(milliseconds));

        #endregion

        #region Clipboard Control

        /// <summary>
        /// The SetTextAsync task is not awaited, so this returns before the copy completes and any
        /// error never reaches the caller. ClipBoardPixSet behaves the same way.
        /// </summary>
        public void ClipboardSet(string value) => Clipboard.SetTextAsync(value);

        public void ClipBoardPixSet(string value) => Clipboard.SetTextAsync(value);

        public Task<string> ClipboardGet() => Clipboard.GetTextAsync();

        #endregion
    }
}
