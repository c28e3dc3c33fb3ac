/*
 * Keeps an Entry's text in a fixed-digit format chosen by Tipo: each text change is cut down to
 * its digits and laid over a mask string. Attaching subscribes to TextChanged and detaching
 * unsubscribes.
 */
using System.Linq;
using Xamarin.Forms;

namespace TellaRa.Behaviors
{
    public enum TipoDocumento
    {
        Cpf,
        Cnpj,
        Cep,
        Telefone
    }

    /// <summary>
    /// Máscara de documento: mantém os dígitos digitados e os formata pelo Tipo, cortando em
    /// MaxLength.
    /// </summary>
    public class DocumentoMascara : Behavior<Entry>
    {
        public TipoDocumento Tipo { get; set; }

        public int MaxLength { get; set; }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        /// <summary>
        /// Writing entry.Text raises TextChanged again. The second pass formats already formatted
        /// text to the same value, so this comparison ends the loop.
        /// </summary>
        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            var texto = Formatar(e.NewTextValue);
            if (entry.Text != texto)
                entry.Text = texto;
        }

        /// <summary>
        /// Each '0' in the mask takes the next digit and any other mask character is copied,
        /// stopping when the digits run out, so no separator trails. Example for Cpf: "12a34" gives
        /// digits "1234" and then "123.4". Digits beyond the mask are dropped. Null or empty input
        /// is returned unchanged.
        /// </summary>
        public string Formatar(string valor)
        {
            if (string.IsNullOrEmpty(valor))
                return valor;

            var digitos = new string(valor.Where(char.IsDigit).ToArray());
            var mascara = Mascara();
            var texto = string.Empty;
            var i = 0;
            foreach (var c in mascara)
            {
                if (i == digitos.Length)
                    break;
                texto += c == '0' ? digitos[i++] : c;
            }

            return MaxLength > 0 && texto.Length > MaxLength ? texto.Substring(0, MaxLength) : texto;
        }

        string Mascara()
        {
            switch (Tipo)
            {
                case TipoDocumento.Cpf:
                    return "000.000.000-00";
                case TipoDocumento.Cnpj:
                    return "00.000.000/0000-00";
                case TipoDocumento.Cep:
                    return "00000-000";
                // Telefone and any other Tipo value use this phone mask.
                default:
                    return "(00)0000-0000";
            }
        }
    }
}
