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
        public WatchPhotoItemHandler WatchPhotoItemEvent;
        internal readonly static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private FileSystemWatcher _PhotoItemWatcher;
        private PhotoItem _PhotoItemToWatch;

        public PhotoItemWatcher(PhotoItem pi)
        {
            
            _PhotoItemToWatch = pi;
            
            string path =pi.Path;
               
            _PhotoItemWatcher = new FileSystemWatcher(path);
            _PhotoItemWatcher.IncludeSubdirectories = false;
            _PhotoItemWatcher.InternalBufferSize =40960;
            _PhotoItemWatcher.NotifyFilter = (NotifyFilters.FileName
              | (NotifyFilters.DirectoryName
              | (NotifyFilters.Size
              | (NotifyFilters.LastWrite
              | (NotifyFilters.LastAccess | NotifyFilters.Security)))));

            _PhotoItemWatcher.Error += new ErrorEventHandler(_PhotoItemWatcher_Error);
            _PhotoItemWatcher.Changed += new FileSystemEventHandler(PhotoItemWatcher_Changed);
            _PhotoItemWatcher.Created += new FileSystemEventHandler(PhotoItemWatcher_Created);
            _PhotoItemWatcher.Deleted += new FileSystemEventHandler(PhotoItemWatcher_Deleted);
            _PhotoItemWatcher.Renamed += new RenamedEventHandler(PhotoItemWatcher_Renamed);
            _PhotoItemWatcher.EnableRaisingEvents = true;
        }

        private void _PhotoItemWatcher_Error(object sender, ErrorEventArgs e)
        {
            string path = "";
            if (_PhotoItemToWatch != null)
            {
                path = _PhotoItemToWatch.Path;
            }
            Exception ex = e.GetException();
            log.ErrorFormat("EXCEPTION: (PhotoItemWatcher) {0} - {1}", path, ex.Message);
        }

        protected void Dispose(bool disposing)
        {

                _PhotoItemWatcher.EnableRaisingEvents = false;
                _PhotoItemWatcher.Changed -= new FileSystemEventHandler(PhotoItemWatcher_Changed);
                _PhotoItemWatcher.Created -= new FileSystemEventHandler(PhotoItemWatcher_Created);
                _PhotoItemWatcher.Deleted -= new FileSystemEventHandler(PhotoItemWatcher_Deleted);
                _PhotoItemWatcher.Renamed -= new RenamedEventHandler(PhotoItemWatcher_Renamed);
                if (_PhotoItemWatcher != null)
                {
                    _PhotoItemWatcher.Dispose();
                }


        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }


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

        private void PhotoItemWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            if (WatchPhotoItemEvent != null)
            {
                WatchPhotoItemEvent(e,_PhotoItemToWatch);
            }
        }
    }
}
