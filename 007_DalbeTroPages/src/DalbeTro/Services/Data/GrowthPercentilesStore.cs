using System.IO;
using System.Linq;
using System.Reflection;

using FenraVel.Contracts.Services.Stores;

namespace DalbeTro.Services.Data
{
    /// <summary>
    /// The growth percentile tables ship inside this assembly; a file is found by the end of its
    /// resource name.
    /// </summary>
    public class GrowthPercentilesStore : IGrowthPercentilesStore
    {
        public Stream GetPercentilesAsStream(string fileName)
        {
            var assembly = typeof(GrowthPercentilesStore).GetTypeInfo().Assembly;
            var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(name => name == fileName || name.EndsWith("." + fileName));

            if (resourceName == null)
            {
                throw new FileNotFoundException("No growth percentiles file named " + fileName, fileName);
            }

            return assembly.GetManifestResourceStream(resourceName);
        }
    }
}
