/*
 * Declares listing Alerta records as a List and deleting one given Alerta.
 */
using System.Collections.Generic;
using GarroLor.Models;

namespace GarroLor.Interfaces
{
    public interface IDatabaseAccess
    {
        List<Alerta> GetAlerts();

        void DeleteAlert(Alerta alerta);
    }
}
