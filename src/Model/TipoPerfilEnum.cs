/*
 * User profile kinds numbered from 1, so 0 names no kind.
 */
namespace TellaRa.Model
{
    public enum TipoPerfilEnum
    {
        Vendedor = 1,
        Lojista = 2,
        ArquitetoDesigner = 3
    }
}
