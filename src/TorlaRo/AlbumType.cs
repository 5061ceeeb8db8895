/*
 * Numbered 1 to 3, so a default value of 0 matches no mode.
 */
namespace TorlaRo
{
    public enum AlbumType
    {
        PhotosOnly = 1,
        AlbumsOnly = 2,
        AlbumsPhotos = 3
    }
}
