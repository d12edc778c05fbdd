using System;

namespace GarroLor.Enum
{
    /// <summary>
    /// Stored as a byte and numbered from 1, so a value of 0 matches no key type.
    /// </summary>
    public enum TipoChavePix :byte
    {
        

        /// <summary>
        /// Cpf
        /// </summary>
        CPF =  1,
        /// <summary>
        /// Cnpj
        /// </summary>
        CNPJ = 2,
        /// <summary>
        /// Email
        /// </summary>
        Email = 3,
        /// <summary>
        /// Celular
        /// </summary>
        Celular = 4,
        /// <summary>
        /// Chave aleatória
        /// </summary>
        Aleatoria = 5,
    }
}
