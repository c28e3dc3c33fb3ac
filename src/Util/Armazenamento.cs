/*
 * Wraps the Xamarin.Forms application property dictionary as a key-value store reached through one
 * lazily created instance, and adds text normalization helpers. Saving writes the value and then
 * persists the whole dictionary. Loading casts the stored object back to the requested type.
 * RemoveAcentos maps Portuguese accented letters to plain letters, then strips everything that is
 * not a letter, digit or space.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TellaRa.Util
{
	/// <summary>
	/// Class Nescessaria, para impementar os metodos comuns e os
	/// de acesso
	/// </summary>
	public class Armazenamento
	{

		#region implements de instancia
		/// <summary>
		/// Created on first read of Instance; the private constructor stops other code from making
		/// further instances.
		/// </summary>
		static Armazenamento _instance;
		Armazenamento()
		{
		}
		public static Armazenamento Instance
		{
			get
			{
				return _instance ?? (_instance = new Armazenamento());
			}
		}
		#endregion

		/// <summary>
		/// Método async utilizado para salvar as propriedades da aplicação
		/// </summary>
		/// <param name="key">Chave</param>
		/// <param name="value">Valor</param>
		public async Task SaveApplicationProperty<T>(string key, T value)
		{
			// Replaces the value of an existing key through the indexer, because Add throws on a
			// duplicate key.
			if (Application.Current.Properties.ContainsKey(key))
				Application.Current.Properties[key] = value;
			else
				Application.Current.Properties.Add(key, value);

			await Application.Current.SavePropertiesAsync();
		}

		public T LoadApplicationProperty<T>(string key)
		{
			if (Application.Current.Properties.ContainsKey(key))
				return (T)Application.Current.Properties[key];

			return default(T);
		}

		public bool Existe(string key)
		{
			return Application.Current.Properties.ContainsKey(key);
		}

		public string RemoveAcentos(string palavacomacentos)
		{
			palavacomacentos = Regex.Replace(palavacomacentos, "[ÁÀÂÃ]", "A");
			palavacomacentos = Regex.Replace(palavacomacentos, "[ÉÈÊ]", "E");
			palavacomacentos = Regex.Replace(palavacomacentos, "[Í]", "I");
			palavacomacentos = Regex.Replace(palavacomacentos, "[ÓÒÔÕ]", "O");
			palavacomacentos = Regex.Replace(palavacomacentos, "[ÚÙÛÜ]", "U");
			palavacomacentos = Regex.Replace(palavacomacentos, "[Ç]", "C");
			palavacomacentos = Regex.Replace(palavacomacentos, "[áàâã]", "a");
			palavacomacentos = Regex.Replace(palavacomacentos, "[éèê]", "e");
			palavacomacentos = Regex.Replace(palavacomacentos, "[í]", "i");
			palavacomacentos = Regex.Replace(palavacomacentos, "[óòôõ]", "o");
			palavacomacentos = Regex.Replace(palavacomacentos, "[úùûü]", "u");
			palavacomacentos = Regex.Replace(palavacomacentos, "[ç]", "c");
			// For example, "Ação!" becomes "Acao!" here and "Acao" after stripping.
			return RemoverCaracteresEspeciais(palavacomacentos);

		}

		public static string RemoverCaracteresEspeciais(string valor)
		{
			// The lookbehind also drops an s that follows a quote, so "Joao's" becomes "Joao".
			// Accented letters not mapped above, such as ñ, fall outside a-z and are removed.
			var rx = new Regex("(?:[^a-z0-9 ]|(?<=['\"])s)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
			return rx.Replace(valor, string.Empty);
		}

	}
}
