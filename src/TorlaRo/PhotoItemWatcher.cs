/*
 * Watches the directory named by one photo item's Path and passes each change, create, delete and
 * rename notification, with its raw arguments and that item, to a single callback field. The
 * constructor starts watching at once, so any notification that arrives before the callback is set
 * is dropped by the null checks. Watcher errors are only logged. Dispose stops notifications,
 * detaches the handlers and disposes the watcher.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using log4net;



namespace TorlaRo
{
    public class PhotoItemWatcher : IDisposable
    {

        public delegate void WatchPhotoItemHandler(FileSystemEventArgs args,PhotoItem photoitem);
        /// <summary>
        /// This is a public delegate field, not an event, so assigning with = replaces any earlier
        /// subscriber, while += adds one.
        /// </summary>
        public WatchPhotoItemHandler WatchPhotoItemEvent;
        internal readonly static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private FileSystemWatcher _FileSystemWatcher;
        private PhotoItem _PhotoItemToWatch;

        public PhotoItemWatcher(PhotoItem pi)
        {
            
            _PhotoItemToWatch = pi;
            
            string path =pi.Path;
               
            // Throws if the path is empty or is not an existing directory.
            _FileSystemWatcher = new FileSystemWatcher(path);
            _FileSystemWatcher.IncludeSubdirectories = false;
            // Buffer size in bytes; if a burst of changes overflows it, the lost notifications are
            // reported through the Error handler.
            _FileSystemWatcher.InternalBufferSize =40960;
            _FileSystemWatcher.NotifyFilter = (NotifyFilters.FileName
              | (NotifyFilters.DirectoryName
              | (NotifyFilters.Size
              | (NotifyFilters.LastWrite
              | (NotifyFilters.LastAccess | NotifyFilters.Security)))));

            _FileSystemWatcher.Error += new ErrorEventHandler(_FileSystemWatcher_Error);
            _FileSystemWatcher.Changed += new FileSystemEventHandler(PhotoItemWatcher_Changed);
            _FileSystemWatcher.Created += new FileSystemEventHandler(PhotoItemWatcher_Created);
            _FileSystemWatcher.Deleted += new FileSystemEventHandler(PhotoItemWatcher_Deleted);
            _FileSystemWatcher.Renamed += new RenamedEventHandler(PhotoItemWatcher_Renamed);
            _FileSystemWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Buffer overflows and other watcher failures arrive here; the path is left empty if no
        /// item is held.
        /// </summary>
        private void _FileSystemWatcher_Error(object sender, ErrorEventArgs e)
        {
            string path = "";
            if (_PhotoItemToWatch != null)
            {
                path = _PhotoItemToWatch.Path;
            }
            Exception ex = e.GetException();
            log.ErrorFormat("EXCEPTION: (PhotoItemWatcher) {0} - {1}", path, ex.Message);
        }

        /// <summary>
        /// The disposing flag is not read.
        /// </summary>
        protected void Dispose(bool disposing)
        {

                _FileSystemWatcher.EnableRaisingEvents = false;
                // Removing a new delegate for the same method and instance detaches the one added
                // in the constructor.
                _FileSystemWatcher.Changed -= new FileSystemEventHandler(PhotoItemWatcher_Changed);
                _FileSystemWatcher.Created -= new FileSystemEventHandler(PhotoItemWatcher_Created);
                _FileSystemWatcher.Deleted -= new FileSystemEventHandler(PhotoItemWatcher_Deleted);
                _FileSystemWatcher.Renamed -= new RenamedEventHandler(PhotoItemWatcher_Renamed);
                if (_FileSystemWatcher != null)
                {
                    _FileSystemWatcher.Dispose();
                }


        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Runs on a background thread, not the UI thread, because no synchronizing object is set.
        /// </summary>
        private void PhotoItemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            if (WatchPhotoItemEvent != null)
            {
                WatchPhotoItemEvent(e, _PhotoItemToWatch);
            }

        }

        private void  PhotoItemWatcher_Created(object sender, FileSystemEventArgs e)
        {
            if (WatchPhotoItemEvent != null)
            {
                WatchPhotoItemEvent(e, _PhotoItemToWatch);
            }
        }


        private void PhotoItemWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            if (WatchPhotoItemEvent != null)
            {
                WatchPhotoItemEvent(e, _PhotoItemToWatch);
            }


        }

        /// <summary>
        /// The arguments are passed as their base type; a callback can cast them back to
        /// RenamedEventArgs to get the old path.
        /// </summary>
        private void PhotoItemWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            if (WatchPhotoItemEvent != null)
            {
                WatchPhotoItemEvent(e,_PhotoItemToWatch);
            }
        }
    }
}
