// Stand-in of the Firebase push-token service (not available here): each handshake makes a new token.
using System;
using GarroLor.Droid;
using GarroLor.Interfaces;
using GarroLor.Models;
using Xamarin.Forms;

[assembly: Dependency(typeof(AppFirebase))]
namespace GarroLor.Droid
{
    /// <summary>
    /// Token de notificação (stand-in do Firebase): cada handshake gera um token novo.
    /// </summary>
    public class AppFirebase : IAppFirebase
    {
        public void FireBaseHandShake()
        {
            Acesso.TokenNotification = Guid.NewGuid().ToString("N");
        }
    }
}
