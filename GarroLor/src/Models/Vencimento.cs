/*
 * Models an invoice due day kept as text, filled either from the "nu_dia_vencto" node of an XML
 * element or through VencimentoFactory.
 */
using System.Xml;
using static GarroLor.Models.Vencimento;

namespace GarroLor.Models
{
    public class Vencimento : ModelBase
    {
	    #region "Construtores"

	    /// <inheritdoc />
	    public Vencimento()
	    {
	    }

	    public Vencimento(XmlElement element)
	    {
		    DiaVencimento = GetTextValue(element, "nu_dia_vencto");
	    }

	    #endregion

	    #region "Propriedades"

	    /// <summary>
	    /// Kept as the raw string, with no parsing or range check on the day.
	    /// </summary>
	    public string DiaVencimento { get; set; }
	    #endregion

	    /// <summary>
	    /// Classe Fabricas do Vencimento
	    /// </summary>
	    public static class VencimentoFactory
	    {
		    /// <summary>
		    /// Builds a Vencimento from a given day without XML, leaving Status unset.
		    /// </summary>
		    public static Vencimento NovoVencimento(string diaVencimento)
		    {
			    return new Vencimento
			    {
				    DiaVencimento = diaVencimento
			    };
		    }
	    }

	}

}
