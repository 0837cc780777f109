/*
 * Reference data item that carries a decimal amount.
 */
namespace FenraVel.Contracts.Models.ReferenceData
{
    public interface IDecimalReferenceData : IReferenceData
    {
        decimal Amount { get; set; }
    }
}
