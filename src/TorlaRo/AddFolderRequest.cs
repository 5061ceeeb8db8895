/*
 * Two simple request records that carry a path and a subfolder flag. Both constructors set the
 * blinqed flag to false. The watched-folder request also stores the change type and the time it
 * was created.
 */
using System;
using System.IO;

namespace TorlaRo
{
    public class AddFolderRequest
    {
        public string path;
        public bool subfolders;
        public bool blinqed;

        public AddFolderRequest(string Path, bool SubFolders)
        {
            this.path = Path;
            this.subfolders = SubFolders;
            this.blinqed = false;
        }
    }

    public class WatchedFolderEventRequest
    {
        public WatchedFolderEventRequest(string Path, WatcherChangeTypes Type, bool SubFolders)
        {
            this.type = Type;
            this.path = Path;
            this.blinqed = false;
            this.subfolders = SubFolders;
        }
        public string path;
        public bool blinqed;
        public WatcherChangeTypes type;
        public bool subfolders;
        /// <summary>
        /// Local time, taken when the object is constructed.
        /// </summary>
        public DateTime updated = DateTime.Now;
    }
}
