/*
 * Formats a Pix key once typing pauses for half a second: the text, with spaces removed, is
 * classified as email, CPF, CNPJ, mobile phone or random key, and Text is rewritten with the
 * matching mask. Each TextChanged stamps the time and starts a one-shot timer, and only a timer
 * that finds no newer change applies the mask, so a burst of keystrokes is formatted once. Writing
 * the masked Text raises TextChanged again, and the space check against the last formatted text
 * decides how that echo is read back.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using GarroLor.Enum;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Entry = Xamarin.Forms.Entry;

namespace GarroLor.Custom
{
    public class CustomChavePixEntry : Entry
    {
        /// <summary>
        /// Bindable key type, defaulting to Aleatoria and bound one-way.
        /// </summary>
        public TipoChavePix TipoChave
        {
            get
            {
                return (TipoChavePix)GetValue(TipoChaveProperty);
            }
            set
            {
                SetValue(TipoChaveProperty, value);
            }
        }

        public static readonly BindableProperty TipoChaveProperty =
                BindableProperty.Create(nameof(TipoChave),
                    typeof(TipoChavePix),
                    typeof(CustomChavePixEntry),
                    TipoChavePix.Aleatoria,
                    defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Quiet period that must pass after the latest change before the text is masked.
        /// </summary>
        private readonly TimeSpan Delay = TimeSpan.FromSeconds(0.5);
        /// <summary>
        /// Shared by the handler, which updates it, and every pending timer, which compares against
        /// it.
        /// </summary>
        private DateTime lastTextChangedTime = DateTime.MinValue;
        private string _lastTextValue = string.Empty;
        /// <summary>
        /// Last masked text; a space in it means the phone mask was applied.
        /// </summary>
        private string _FormattedText = string.Empty;
        /// <summary>
        /// Text the next due timer will classify and mask.
        /// </summary>
        private string _textoSemEspacos = string.Empty;

        public CustomChavePixEntry()
        {
            TextChanged += OnTextChanged;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Spaces are stripped unless the last mask held one; then they are stripped only on
            // deletion, so the echo of "(11) 91234-5678" is kept whole, classifies as Aleatoria
            // and is written back unchanged.
            if (!_FormattedText.Contains(" "))
            {
                _textoSemEspacos = e.NewTextValue.Replace(" ", string.Empty);
            }
            else if (e.NewTextValue.Length < _FormattedText.Length)
            {
                _textoSemEspacos = e.NewTextValue.Replace(" ", string.Empty);
            }
            else
            {
                _textoSemEspacos = e.NewTextValue;
            }

            // Atualiza o tempo da última alteração
            lastTextChangedTime = DateTime.Now;

            // Inicia o temporizador
            Device.StartTimer(Delay, () =>
            {
                // Verifica se o tempo desde a última alteração é maior ou igual ao atraso
                if (DateTime.Now - lastTextChangedTime >= Delay && !string.IsNullOrEmpty(_textoSemEspacos))
                {
                    // Reached only by the timer of the last change in a burst; earlier timers see
                    // a newer lastTextChangedTime and less than Delay elapsed.
                    string textoSemFormatacao = _textoSemEspacos;

                    // Identifica o tipo de chave 
                    TipoChavePix tipoChave = IdentificarTipoChave(textoSemFormatacao);

                    // Atualiza o texto Formatado
                    _FormattedText = AplicarMascara(textoSemFormatacao, tipoChave);

                    // Atualiza a interface do usuário
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Posted to the main thread because Text is a UI property; the assignment
                        // re-enters OnTextChanged.
                        Text = _FormattedText;
                    });
                }
                // Returning false stops the timer after this single run.
                return false;
            });
        }

        private string AplicarMascara(string texto, TipoChavePix tipoChave)
        {
            switch (tipoChave)
            {
                case TipoChavePix.Email:
                    return texto;

                case TipoChavePix.CPF:
                    // Example: 12345678909 becomes 123.456.789-09.
                    return Regex.Replace(texto, @"(\d{3})(\d{3})(\d{3})(\d{2})", @"$1.$2.$3-$4");

                case TipoChavePix.CNPJ:
                    // Example: 12345678000195 becomes 12.345.678/0001-95.
                    return Regex.Replace(texto, @"(\d{2})(\d{3})(\d{3})(\d{4})(\d{2})", @"$1.$2.$3/$4-$5");

                case TipoChavePix.Celular:
                    // Only 11-digit numbers that are not one repeated digit are masked; a 10-digit
                    // number classed as Celular comes back unchanged.
                    if (texto.Length > 10 && texto.Length <= 11 && texto.All(char.IsDigit) && !TodosDigitosIguais(texto))
                    {
                        string regex = @"(\d{2})(\d{4,5})(\d{4})";
                        // Splits as area code, one digit, four, four; with the replacement
                        // 11912345678 becomes (11) 91234-5678.
                        if (texto.Length == 11) regex = @"(\d{2})(\d{1})(\d{4})(\d{4})";
                        return Regex.Replace(texto, regex, @"($1) $2$3-$4");
                    }
                    else
                    {
                        return texto;
                    }

                default:
                    return texto;
            }
        }

        /// <summary>
        /// Needs a non-empty string because it reads texto[0]; every caller passes 10 or 11
        /// characters.
        /// </summary>
        private bool TodosDigitosIguais(string texto)
        {
            char primeiroCaractere = texto[0];
            foreach (char caractere in texto)
            {
                if (caractere != primeiroCaractere)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Tests run in order, so an 11-digit number whose check digits fail falls through to
        /// Celular, and any text matching no pattern is Aleatoria.
        /// </summary>
        public TipoChavePix IdentificarTipoChave(string texto)
        {
            // Verifica o formato do CPF
            bool validarCPF = ValidarCPF(texto);

            // Formato para e-mail
            string emailRegex = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";

            // Formato para CPF
            string cpfRegex = @"^\d{11}$";

            // Formato para CNPJ
            string cnpjRegex = @"^\d{14}$";

            // Formato para telefone celular
            string telefoneRegex = @"^\d{10,11}$";

            if (Regex.IsMatch(texto, emailRegex))
            {
                return TipoChavePix.Email;
            }

            if (Regex.IsMatch(texto, cpfRegex) && validarCPF)
            {
                return TipoChavePix.CPF;
            }

            if (Regex.IsMatch(texto, cnpjRegex))
            {
                return TipoChavePix.CNPJ;
            }

            if (Regex.IsMatch(texto, telefoneRegex) && !TodosDigitosIguais(texto))
            {
                return TipoChavePix.Celular;
            }

            // Verifica se é uma chave aleatória do PIX
            Guid pixGuid;
            Guid.TryParse(texto, out pixGuid);

            return TipoChavePix.Aleatoria;
        }

        /// <summary>
        /// Classifies text that already carries a mask; the phone pattern accepts only the
        /// five-digit middle group.
        /// </summary>
        public TipoChavePix IdentificarTipoChaveFormatada(string texto)
        {
            // Formato para CPF
            string cpfRegex = @"^\d{3}\.\d{3}\.\d{3}-\d{2}$";

            // Formato para CNPJ
            string cnpjRegex = @"^\d{2}\.\d{3}\.\d{3}\/\d{4}-\d{2}$";

            // Formato para telefone celular
            string telefoneRegex = @"^\(\d{2}\) \d{5}-\d{4}$";

            // Formato para e-mail
            string emailPattern = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";

            if (Regex.IsMatch(texto, cpfRegex))
            {
                return TipoChavePix.CPF;
            }

            if (Regex.IsMatch(texto, cnpjRegex))
            {
                return TipoChavePix.CNPJ;
            }

            if (Regex.IsMatch(texto, telefoneRegex))
            {
                return TipoChavePix.Celular;
            }

            if (Regex.IsMatch(texto, emailPattern))
            {
                return TipoChavePix.Email;
            }

            return TipoChavePix.Aleatoria;
        }

        /// <summary>
        /// Applies the CPF check-digit rule. Example 12345678909: the first nine digits weighted 10
        /// down to 2 sum to 210, and 210 % 11 = 1 gives 0, matching the tenth digit; the first ten
        /// weighted 11 down to 2 sum to 255, and 255 % 11 = 2 gives 9, matching the last.
        /// </summary>
        private bool ValidarCPF(string cpf)
        {
            // Remove os caracteres que não são dígitos
            cpf = new string(cpf.Where(char.IsDigit).ToArray());

            // Verifica se o CPF possui 11 dígitos
            if (cpf.Length != 11)
            {
                // Digits are counted after other characters are dropped, so 123.456.789-09 also
                // reaches the checks.
                return false;
            }

            int soma = 0;
            int resto;

            // Validação do primeiro dígito verificador
            for (int i = 0; i < 9; i++)
            {
                soma += int.Parse(cpf[i].ToString()) * (10 - i);
            }

            resto = soma % 11;
            // A remainder of 0 or 1 gives check digit 0, so every result is a single digit.
            int primeiroDigitoVerificador = (resto < 2) ? 0 : 11 - resto;

            if (int.Parse(cpf[9].ToString()) != primeiroDigitoVerificador)
            {
                return false;
            }

            // Validação do segundo dígito verificador
            soma = 0;

            for (int i = 0; i < 10; i++)
            {
                soma += int.Parse(cpf[i].ToString()) * (11 - i);
            }

            resto = soma % 11;
            int segundoDigitoVerificador = (resto < 2) ? 0 : 11 - resto;

            if (int.Parse(cpf[10].ToString()) != segundoDigitoVerificador)
            {
                return false;
            }

            return true;
        }
    }
}
