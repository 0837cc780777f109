using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Enums;
using FenraVel.Common.PCL.Contracts.Services.FileStore;

namespace DalbeTro.Android.Services.Data
{
    /// <summary>
    /// Copies an image into the app's files folder and returns the copy's full path: an in-app image
    /// is read from the app assembly's embedded resources, an external one from its file path.
    /// </summary>
    public class ImageFileStoreService : IImageFileStore
    {
        public async Task<string> CopyImage(ImageLocationEnum sourceLocation, string sourcePath, string targetPath)
        {
            var fullTargetPath = Path.Combine(global::Android.App.Application.Context.FilesDir.Path, targetPath);
            Directory.CreateDirectory(Path.GetDirectoryName(fullTargetPath));

            using (var source = OpenSource(sourceLocation, sourcePath))
            using (var target = File.Create(fullTargetPath))
            {
                await source.CopyToAsync(target).ConfigureAwait(false);
            }

            return fullTargetPath;
        }

        private static Stream OpenSource(ImageLocationEnum sourceLocation, string sourcePath)
        {
            if (sourceLocation == ImageLocationEnum.External)
            {
                return File.OpenRead(sourcePath);
            }

            var assembly = typeof(CommonBootStrapper).Assembly;
            var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(name => name.EndsWith("." + sourcePath) || name == sourcePath);
            if (resourceName == null)
            {
                throw new FileNotFoundException("No embedded image named " + sourcePath, sourcePath);
            }

            return assembly.GetManifestResourceStream(resourceName);
        }
    }
}
