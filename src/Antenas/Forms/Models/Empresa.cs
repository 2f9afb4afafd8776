/*
 * Operator enumeration numbered from 1, so the default value 0 matches no member.
 */
namespace Antenas.Forms.Models
{
    public enum Empresa
    {
        Claro = 1,
        Movistar,
        Entel,
        Vtr,
        Telecom,
        TelefonicaCelular,
        Nextel,
        CellId,
    }
}
