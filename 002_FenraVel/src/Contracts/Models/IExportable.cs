/*
 * Exposes the field strings an item supplies for export.
 */
using System.Collections.Generic;

namespace FenraVel.Contracts.Models
{
    public interface IExportable
    {
        IEnumerable<string> ExportFields { get; }
    }
}
