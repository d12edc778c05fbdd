/*
 * Carries the data shown on a card greeting view, with a computed mask that shows only the first
 * and last four digits of the card number.
 */
namespace GarroLor.Models
{
    public class CartaoGreeting
    {
        public string nomeCartao { get; set; }
        public string numeroCartao { get; set; }
        public string cartaoBandeira { get; set; }
        public string cartaoBackground { get; set; }
        public string LimiteTotal { get; set; }
        public string LimiteMes { get; set; }
        public string cartaoMask
        {
            get
            {
                // A 16-digit number keeps digits 0-3 and 12-15, so "1234567812345678" gives
                // "1234", two "****" groups and "5678", separated by eight spaces. Any other
                // length takes four characters from index 11, which are the last four of a
                // 15-digit number.
                return numeroCartao.Length == 16 ?
                       numeroCartao.Substring(0, 4) + new string(' ', 8) +
                       "****" + new string(' ', 8) +
                       "****" + new string(' ', 8) +
                        numeroCartao.Substring(12, 4) :
                  numeroCartao.Substring(0, 4) + new string(' ', 8) +
                  "****" + new string(' ', 8) +
                  "****" + new string(' ', 8) +
                   numeroCartao.Substring(11, 4);
            }
        }

    }
}
