/*
 * Topic kinds numbered 1 to 4, so 0 names no topic.
 */
namespace TellaRa.Model
{
    public enum TopicoEnum
    {
        Geral = 1,
        Promocoes = 2,
        Lancamentos = 3,
        Dicas = 4
    }
}
