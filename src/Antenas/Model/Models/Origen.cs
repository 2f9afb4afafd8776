/*
 * Data-source enumeration in which Chile is 0, the default, and OpenCellId is 1.
 */
namespace Antenas.Model.Models
{
    public enum Origen
    {
        Chile,
        OpenCellId,
    }
}
