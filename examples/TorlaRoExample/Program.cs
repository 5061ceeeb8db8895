// Builds the album tree of a folder, prints it, loads its first photo upright and watches the
// folder for a few seconds.
// Usage: TorlaRoExample.exe folder
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using TorlaRo;

class Program
{
    static void Main(string[] args)
    {
        // The folder argument is required, and relative paths are made absolute so that every
        // album and photo path in the tree is absolute.
        string folder = Path.GetFullPath(args[0]);
        PhotoAlbum root = BuildAlbum(folder);
        Print(root, "");

        Photo first = FirstPhoto(root);
        if (first != null)
        {
            // The image is disposed right after its size is printed; the true argument gives the
            // upright orientation.
            using (Image image = ImageHelper.GetImageFromFile(first.Path, true))
                Console.WriteLine("First photo {0}: {1}x{2}", first.Caption, image.Width, image.Height);
        }

        // The watcher is disposed when this block ends, which is before root.Dispose below.
        using (PhotoItemWatcher watcher = new PhotoItemWatcher(root))
        {
            watcher.WatchPhotoItemEvent += (e, item) => Console.WriteLine("{0}: {1}", e.ChangeType, e.FullPath);
            Console.WriteLine("Watching {0} for 10 seconds", folder);
            // The main thread only sleeps here, and changes are printed by the handler whenever
            // the watcher raises them.
            Thread.Sleep(10000);
        }
        root.Dispose();
    }

    /// <summary>
    /// Recursively adds each accepted subdirectory as a sub-album before the folder's own image
    /// files, so sub-albums come first in every album.
    /// </summary>
    static PhotoAlbum BuildAlbum(string path)
    {
        PhotoAlbum album = new PhotoAlbum(path);
        foreach (string dir in Directory.GetDirectories(path))
        {
            if (PhotoItem.VerifyDirectoryType(new DirectoryInfo(dir)))
                album.Add(BuildAlbum(dir));
        }
        foreach (string file in PhotoItem.GetImageFiles(path))
            album.Add(new Photo(file, null, File.GetLastWriteTime(file)));
        return album;
    }

    static void Print(PhotoAlbum album, string indent)
    {
        Console.WriteLine("{0}{1}/ ({2} albums, {3} photos)", indent, album.Caption, album.AlbumCount, album.PhotoCount);
        for (int i = 0; i < album.Count; i++)
        {
            if (album[i].IsAlbum)
                Print((PhotoAlbum)album[i], indent + "  ");
            else
                Console.WriteLine("{0}  {1}", indent, album[i].Caption);
        }
    }

    /// <summary>
    /// Searches depth-first in album order and returns null when no album in the tree holds a
    /// photo. For example, [empty sub-album, photo P] gives null from the sub-album, then P.
    /// </summary>
    static Photo FirstPhoto(PhotoAlbum album)
    {
        for (int i = 0; i < album.Count; i++)
        {
            Photo photo = album[i].IsAlbum ? FirstPhoto((PhotoAlbum)album[i]) : (Photo)album[i];
            if (photo != null)
                return photo;
        }
        return null;
    }
}
