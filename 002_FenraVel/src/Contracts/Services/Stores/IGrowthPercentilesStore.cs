/*
 * Opens growth percentile data by file name as a Stream.
 */
using System.IO;

namespace FenraVel.Contracts.Services.Stores
{
    public interface IGrowthPercentilesStore
    {
        Stream GetPercentilesAsStream(string fileName);
    }
}
