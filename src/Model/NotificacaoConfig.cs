/*
 * Notification setting: an id, its description and whether it is on.
 */
namespace TellaRa.Model
{
    public class NotificacaoConfig
    {
        public int Id { get; set; }

        public string Descricao { get; set; }

        public bool Ativa { get; set; }
    }
}
