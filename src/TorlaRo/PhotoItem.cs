/*
 * Abstract base for every node of the photo tree. It holds the path, Guid, parent album, Remote
 * and Blinqed flags, last-write time and an optional watcher. Captions are derived from the
 * current Path, so Rename changes them too. CompareTo supplies the order in which PhotoAlbum keeps
 * its children, and the static helpers decide which files count as images and which folders may be
 * scanned.
 */
#define USE_TRACE

using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.ComponentModel;



namespace TorlaRo
{
	[FileIOPermissionAttribute(SecurityAction.Demand, Unrestricted = true)]
   public abstract class PhotoItem : IDisposable, IComparable
	{
		internal string _Caption;
		/// <summary>
		/// New items count as Remote until set otherwise, and the album counts and hash read this
		/// flag.
		/// </summary>
		private bool _Remote = true;
		private string _Path;
		private PhotoItemWatcher _PhotoItemWatcher = null;
		private DateTime		_LastWrite;
		private PhotoAlbum _Parent = null;
        private bool _Blinqed = false;
        private string _guid;

        /// <summary>
        /// Stays -1 until a PhotoAlbum moves this item, at which point the album records the new
        /// position.
        /// </summary>
        internal int						childIndex = -1;

		#region Ctor's
		protected PhotoItem(string path, string guid, DateTime lastwrite)
		{
            _Path = path;
            // A null or empty guid is replaced by a freshly generated one, so every new item
            // starts with a non-empty Guid.
            if (guid == null || guid == "" || guid.Length == 0)
                guid = System.Guid.NewGuid().ToString();
            _guid = guid;
			this._LastWrite = lastwrite;
            _Caption = System.IO.Path.GetFileName(path);
		}
		protected PhotoItem(string path, string guid)
        {
            _Path = path;
            if (guid == null || guid == "" || guid.Length == 0 )
                guid = System.Guid.NewGuid().ToString();
            _guid = guid;
            _LastWrite = DateTime.MinValue;
            _Caption = System.IO.Path.GetFileName(path);
		}
		#endregion

		#region Virtual Methods

		/// <summary>
		/// Returns either this PhotoItem, a child PhotoItem, or null if not found
		/// </summary>
		/// <param name="xpath">PhotoItem Xpath</param>
		/// <returns>found PhotoItem or null</returns>
		internal virtual PhotoItem FindMember(string xpath)
		{
            if (_Path.Length == 0) return this;
            if (_Path == Path) return this;
            return null;
		}
		#endregion

		#region AccessorMethods

		public virtual PhotoItem this[int i] 
		{
			get 
			{
				// A plain item acts as a one-element collection: index 0 is the item itself, and
				// any other index throws.
				if (i != 0)
					throw new IndexOutOfRangeException();

				return this;
			}
		}

        public System.Text.RegularExpressions.Regex SafeNameRegex
        {
            get { return _safeNameRegex; }
        }


        public virtual PhotoItem this[String guid]
        {
            get
            {
                if (guid == null || guid == "")
                    throw new IndexOutOfRangeException();
                return this;
            }
        }


        #endregion

		#region Properties

		[Browsable(false)]
		public PhotoItemWatcher ItemWatcher 
		{
			set{ this._PhotoItemWatcher = value;}
			get{ return this._PhotoItemWatcher;}
		}

		[Browsable(false)]
		public bool IsAlbum 
		{
		       get{ return ((this is PhotoAlbum) ? true: false);}
		}

		[Browsable(false)]
		public bool IsPhoto 
		{
			get{ return ((this is Photo) ? true: false);}
		}

		public String Path
		{
		       get{ return this._Path;}
		}

        public bool Blinqed
        {
            get { return _Blinqed; }
            set { _Blinqed = value; }
        }

		
		[Browsable(false)]
		public String PathRoot
		{
		       get{ return System.IO.Path.GetPathRoot(this._Path );}
		}

		[Browsable(false)]
		public PhotoAlbum Parent
		{
		       get{ return this._Parent;}
		       set{ this._Parent = value;}
		}

		public bool Remote
		{
			set{ this._Remote = value;}
			get{ return this._Remote;}
		}

		[Browsable(false)]
		public int ChildIndex
		{
			get{ return this.childIndex;}
		}

		
		public virtual String Caption
		{
			get 
            {
                return this.FileName;
            }
		}

        public virtual String CaptionSafe
        {
            get
            {
                // Each ;, : or ? becomes a space, so a:b?.jpg gives a b .jpg. The pattern is the
                // _safeNameRegex field below.
                if (_safeNameRegex != null)
                {
                    string str = _safeNameRegex.Replace(this.FileName, " ");
                    return str;
                }
                else
                {
                    return this.FileName;
                }
            }
        }


		public virtual String FileName
		{
			get
            {
                return System.IO.Path.GetFileName(this.Path);
            }
		}

		[ReadOnly(true)]
		public virtual DateTime LastWrite
		{
			set{ this._LastWrite = value;}
			get{ return this._LastWrite;}
		}

		/// <summary>
		/// Counts itself as one item, and PhotoAlbum overrides this with its number of children.
		/// </summary>
		public virtual int Count 
		{
			get{ return 1;}
		}

        public string ParentPath
        {
            get
            {
                string pp = "";
                if (this.Parent != null)
                {
                    pp = this.Parent.Path;
                }
                else
                {
                    // Without a parent, the folder is cut from the path at its last backslash, so
                    // C:\Pics\a.jpg gives C:\Pics.
                    int ix = this.Path.LastIndexOf('\\');
                    pp = this.Path.Substring(0, ix);
                }
                return pp;
            }
        }

		public String Guid
		{
			set{ this._guid = value;}
			get{ return this._guid;}
		}
        #endregion

        #region Methods

        

        /// <summary>
		/// Updates the path of a PhotoItem.
		/// Used by the PhotoItemWatcher
		/// </summary>
		/// <param name="newPath">new path</param>
		public virtual void Rename(string newPath)
		{
			// Only the path changes, and Caption, FileName and PathRoot follow because they are
			// computed from it.
			this._Path = newPath;
		}

        System.Text.RegularExpressions.Regex _safeNameRegex = new System.Text.RegularExpressions.Regex("[;:?]");
		#endregion

		#region Overrides

		public override int GetHashCode() 
		{
			return this.Caption.GetHashCode() ^ 
				this.Remote.GetHashCode() ^ 
				this.LastWrite.GetHashCode() ;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append( "Name:[" );
			sb.Append( this.Caption );
			sb.Append( "] Path:[" );
			sb.Append( Path );
			
			return sb.ToString();
		}
		#endregion

		#region IComparable Members

		public virtual int CompareTo(object obj)
		{
			if ( obj is PhotoItem )
			{
				// The receiver's Blinqed flag picks the key: LastWrite for Blinqed items,
				// otherwise Caption with the culture-sensitive string comparison. This item sorts
				// before anything that is not a PhotoItem.
				if ( this._Blinqed )
					return this.LastWrite.CompareTo( ((PhotoItem)obj).LastWrite );

				return this.Caption.CompareTo( ((PhotoItem)obj).Caption );
			}
			return -1;
		}

		#endregion

		#region IDisposable Members

		protected virtual void Dispose(bool disposing)
		{
			// Only the watcher is released here, and PhotoAlbum disposes its children before
			// calling this.
			if ( ItemWatcher != null )
				ItemWatcher.Dispose();
		}


		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Static Methods


		public static bool VerifyFileType(string path)
		{
			// Checks only the extension, ignoring case, so photo.JPG passes, while .gif, .bmp and
			// names without an extension do not.
			switch( System.IO.Path.GetExtension(path).ToLower() )
			{
				case ".jpeg":
				case ".jpg":
				case ".png":
					return true;
				default:
					break;
			}
			return false;
		}

		internal static string GetRealFullPath(string fullPath)
		{
			// The file name is used as a search pattern, and the first entry the directory returns
			// is given back with the spelling stored on disk. No match throws
			// IndexOutOfRangeException.
			return Directory.GetFileSystemEntries(
				System.IO.Path.GetDirectoryName(fullPath), 
				System.IO.Path.GetFileName(fullPath))[0];
		}
 
		public static string[] GetImageFiles( string path )
		{
            string[] files;
            ArrayList filter;

			try
			{
                // Only the folder's top level is listed. Any failure, such as a missing or
                // inaccessible folder, yields an empty array instead of an exception.
                files = Directory.GetFiles( path );
                filter = new ArrayList( files.Length );

				for( int i = 0; i < files.Length; i++ )
				{
                    if(VerifyFileType(files[i])) filter.Add(files[i]);
				}

                string[] returnStrs = new string[filter.Count];
                filter.CopyTo(returnStrs);
                return returnStrs;
			}
			catch(Exception )
			{
			}
			return new string[0];
		}

		public static bool VerifyDirectoryType( DirectoryInfo info )
		{
			FileAttributes dirAttr = FileAttributes.Directory;
			bool isDir = false;

			if ( (info.Attributes & dirAttr ) == dirAttr )
				isDir = true;

			string winDir		= Environment.GetEnvironmentVariable("WINDIR");
			string progDir	= Environment.GetEnvironmentVariable("programfiles");
			string tempDir	= Environment.GetEnvironmentVariable("TEMP");
			string appDir  = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

			// These are prefix tests that ignore case. With WINDIR set to C:\Windows,
			// C:\WINDOWS\Fonts is refused, and so is any folder whose path starts with the program
			// files or TEMP path.
			if ( String.Compare(info.FullName, 0, winDir, 0, winDir.Length, StringComparison.OrdinalIgnoreCase ) == 0 ) return false;
			if ( String.Compare(info.FullName, 0, progDir, 0, progDir.Length, StringComparison.OrdinalIgnoreCase ) == 0 ) return false;
			if ( String.Compare(info.FullName, 0, tempDir, 0, tempDir.Length, StringComparison.OrdinalIgnoreCase ) == 0 ) return false;
			// Recycle bin, browser cache and system volume folders are refused wherever the marker
			// appears in the path.
			if ( info.FullName.ToUpper().Contains( "\\RECYCLER\\".ToUpper() ) ) return false;
			if ( info.FullName.ToUpper().Contains( "\\RECYCLER".ToUpper() ) ) return false;
			if ( info.FullName.ToUpper().Contains( "\\Temporary Internet Files\\".ToUpper() ) ) return false;
			if ( info.FullName.ToUpper().Contains( "\\System Volume Information".ToUpper() ) ) return false;
			// Any path containing the roaming application data folder is also refused.
			if ( info.FullName.ToUpper().Contains( appDir.ToUpper() ) ) return false;
			
			return isDir;
		}



		#endregion
	}

}
