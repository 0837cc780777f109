/*
 * Copies an image from the given source kind and path to a target path, returning a string
 * asynchronously.
 */
using FenraVel.Common.PCL.Contracts.Enums;
using System.Threading.Tasks;

namespace FenraVel.Common.PCL.Contracts.Services.FileStore
{
    public interface IImageFileStore
    {
        Task<string> CopyImage(ImageLocationEnum sourceLocation, string sourcePath, string targetPath);
    }
}
