/*
 * Reference data item that carries a name string.
 */
namespace FenraVel.Contracts.Models.ReferenceData
{
    public interface IStringReferenceData : IReferenceData
    {
        string Name { get; set; }
    }
}
