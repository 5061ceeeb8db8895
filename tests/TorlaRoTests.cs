/*
 * Checks the TorlaRo album tree, its ordering, the folder filter, the folder watcher and
 * EXIF-based rotation, each test in a fresh temporary folder. xUnit builds a new instance for each
 * test, so the constructor makes that folder and Dispose deletes it with all it holds. Helpers
 * write empty files by name and build flat albums from them; the assertions then check the album's
 * counts, order and look-ups.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using TorlaRo;
using Xunit;

public class TorlaRoTests : IDisposable
{
    /// <summary>
    /// A new Guid per instance keeps tests that run at the same time or one after another from
    /// sharing a folder.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "torlaro-" + Guid.NewGuid());

    public TorlaRoTests()
    {
        Directory.CreateDirectory(_dir);
    }

    public void Dispose()
    {
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// Creates any parent folders first, so a nested name such as sub/b.jpg works. The file stays
    /// empty because the tests below only need its name and extension.
    /// </summary>
    private string MakeFile(string name)
    {
        string path = Path.Combine(_dir, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, "");
        return path;
    }

    /// <summary>
    /// Unlike the example program, this does not descend into subfolders; the test adds the
    /// sub-album by hand.
    /// </summary>
    private static PhotoAlbum BuildAlbum(string path)
    {
        PhotoAlbum album = new PhotoAlbum(path);
        foreach (string file in PhotoItem.GetImageFiles(path))
            album.Add(new Photo(file, null, File.GetLastWriteTime(file)));
        return album;
    }

    [Fact]
    public void AlbumTreeKeepsItsItemsSortedAndCounted()
    {
        MakeFile("c.png");
        MakeFile("a.jpg");
        MakeFile("notes.txt");
        string inner = MakeFile(Path.Combine("sub", "b.jpg"));
        PhotoAlbum root = BuildAlbum(_dir);
        PhotoAlbum sub = BuildAlbum(Path.Combine(_dir, "sub"));
        root.Add(sub);

        // Files are made as c.png then a.jpg and the sub-album is added last, yet the expected
        // captions are sorted (a.jpg, c.png, sub). notes.txt is expected to be left out.
        Assert.Equal(new[] { "a.jpg", "c.png", "sub" }, Enumerable.Range(0, root.Count).Select(i => root[i].Caption));
        Assert.Equal(1, root.AlbumCount);
        Assert.Equal(2, root.PhotoCount);
        // After a.jpg and sub are marked not remote, only c.png (root[1]) counts as remote: one
        // remote photo and no remote album.
        root[0].Remote = false;
        sub.Remote = false;
        Assert.Equal(1, root.RemotePhotoCount);
        Assert.Equal(0, root.RemoteAlbumCount);
        Assert.Equal(new[] { root[1] }, root.RemotePhotos);
        Assert.True(root.HasPhotos());
        // The path is upper-cased and the photo lives in the sub-album, so the look-up is expected
        // to ignore case and search nested albums.
        Assert.Same(sub[0], root.FindMember(inner.ToUpper()));

        Assert.Equal("", root.KeyPhotoGuid());
        // Setting Type to 1 is expected to make sub PhotosOnly, and its key photo then becomes its
        // first photo.
        sub.Type = 1;
        Assert.Equal(AlbumType.PhotosOnly, sub.AlbumType);
        Assert.Equal(sub[0].Guid, sub.KeyPhotoGuid());

        // The same path in another case counts as a duplicate, so the count stays at 3.
        root.Add(new Photo(root[0].Path.ToUpper(), null, DateTime.Now));
        Assert.Equal(3, root.Count);

        // Adding an item to another album is expected to move it: the parent changes, root drops
        // to two items, and sub holds a.jpg then b.jpg. Removing it from root again then throws.
        PhotoItem moved = root[0];
        sub.Add(moved);
        Assert.Same(sub, moved.Parent);
        Assert.Equal(2, root.Count);
        Assert.Equal(new[] { "a.jpg", "b.jpg" }, new[] { sub[0].Caption, sub[1].Caption });
        Assert.Throws<IndexOutOfRangeException>(() => root.Remove(moved));
        root.Dispose();
    }

    [Fact]
    public void BlinqedAlbumOrdersByLastWrite()
    {
        // With Blinqed set, order follows the DateTime given to each photo, so b.jpg (2010) comes
        // before a.jpg (2020), and added photos are expected to become Blinqed too.
        PhotoAlbum album = new PhotoAlbum(_dir);
        album.Blinqed = true;
        album.Add(new Photo(Path.Combine(_dir, "a.jpg"), null, new DateTime(2020, 1, 1)));
        album.Add(new Photo(Path.Combine(_dir, "b.jpg"), null, new DateTime(2010, 1, 1)));
        Assert.Equal("b.jpg", album[0].Caption);
        Assert.True(album[0].Blinqed);
    }

    [Fact]
    public void VerifyDirectoryTypeRefusesTempFolders()
    {
        string temp = Path.Combine(_dir, "temp");
        Directory.CreateDirectory(Path.Combine(temp, "inner"));
        Directory.CreateDirectory(Path.Combine(_dir, "photos"));
        // These variables are process-wide and stay set after the test. TEMP points at the test's
        // own temp folder, and the system folders point away from it.
        Environment.SetEnvironmentVariable("WINDIR", "/etc");
        Environment.SetEnvironmentVariable("programfiles", "/usr");
        Environment.SetEnvironmentVariable("TEMP", temp);

        // A folder inside TEMP is refused, while its sibling "photos" is accepted.
        Assert.False(PhotoItem.VerifyDirectoryType(new DirectoryInfo(Path.Combine(temp, "inner"))));
        Assert.True(PhotoItem.VerifyDirectoryType(new DirectoryInfo(Path.Combine(_dir, "photos"))));
    }

    [Fact]
    public void WatcherRaisesEventForNewFile()
    {
        PhotoAlbum album = new PhotoAlbum(_dir);
        ManualResetEvent raised = new ManualResetEvent(false);
        // The album is empty; the handler takes only the event for new.jpg that names this album
        // as its item.
        using (PhotoItemWatcher watcher = new PhotoItemWatcher(album))
        {
            watcher.WatchPhotoItemEvent += (args, item) =>
            {
                if (args.Name == "new.jpg" && item == album) raised.Set();
            };
            MakeFile("new.jpg");
            // Waits up to ten seconds for the watcher's event and fails if it never comes.
            Assert.True(raised.WaitOne(10000));
        }
    }

    [Fact]
    public void ImageHelperTurnsImageUprightByExifOrientation()
    {
        string path = Path.Combine(_dir, "turned.jpg");
        // The bitmap is 4 wide and 2 high, so a quarter turn shows up as a swapped size.
        using (Bitmap bitmap = new Bitmap(4, 2))
        using (MemoryStream jpeg = new MemoryStream())
        {
            bitmap.Save(jpeg, ImageFormat.Jpeg);
            // An APP1 segment holding little-endian EXIF whose one tag, 274, says orientation 6.
            byte[] exif = { 0xFF, 0xE1, 0, 34, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0,
                (byte)'I', (byte)'I', 42, 0, 8, 0, 0, 0, 1, 0, 0x12, 0x01, 3, 0, 1, 0, 0, 0, 6, 0, 0, 0, 0, 0, 0, 0 };
            // The APP1 segment goes right after the first two bytes, the JPEG start-of-image
            // marker, so it becomes the first segment.
            byte[] stored = jpeg.ToArray();
            // libgdiplus reads the EXIF of a stream only past its first 64 KB, as of a real photo.
            File.WriteAllBytes(path, stored.Take(2).Concat(exif).Concat(stored.Skip(2)).Concat(new byte[65536]).ToArray());
        }

        // With true, EXIF orientation 6 (turn a quarter clockwise) is applied: 4x2 becomes 2x4,
        // and the first byte of tag 274 is expected to be 0.
        Image upright = ImageHelper.GetImageFromFile(path, true);
        Assert.Equal(new Size(2, 4), upright.Size);
        Assert.Equal(0, upright.GetPropertyItem(274).Value[0]);

        // With false, the image keeps its stored size and its tag 274 still reads 6.
        Image asStored = ImageHelper.GetImageFromFile(path, false);
        Assert.Equal(new Size(4, 2), asStored.Size);
        Assert.Equal(6, asStored.GetPropertyItem(274).Value[0]);
    }
}
