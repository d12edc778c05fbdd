/*
 * Groups two app enums: identification document types and an error classification.
 */
using System;

namespace GarroLor.Enum
{
    public static class AppEnumerators
    {
        public enum TipoIdentificacao
        {

            CPF=1,
            ID=4
           
        }
        public enum TypeError
        {
            Logic=1,
            Bug=2

        }
    }
}
