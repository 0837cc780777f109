/*
 * Where an image is read from, passed as the source kind to IImageFileStore.CopyImage.
 */
namespace FenraVel.Common.PCL.Contracts.Enums
{
    public enum ImageLocationEnum
    {
        InApp = 0,
        InAppEmbeddedResource = 1,
        External = 2,
    }
}
