/*
 * A folder node in the photo tree that owns an ordered list of child PhotoItems, which are photos
 * or nested albums. Add refuses paths already found under the album, detaches the item from its
 * old parent and copies the album's Blinqed flag to it. It then slides the item into place with
 * SortItem, GetNewIdx and MoveItem. FindMember searches the whole subtree, and Dispose reaches
 * every child.
 */
#define USE_TRACE

using System;
using System.Text;
using System.Reflection;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using log4net;
using System.ComponentModel;





namespace TorlaRo
{
	[FileIOPermissionAttribute(SecurityAction.Demand, Unrestricted = true)]
	public class PhotoAlbum : PhotoItem
	{
         internal static readonly ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

         
        /// <summary>
        /// Children are kept ordered by PhotoItem.CompareTo, which sorts by LastWrite when Blinqed
        /// and by Caption otherwise. The indexer, the counts and FindMember all read this list.
        /// </summary>
        protected ArrayList _List = null;
		/// <summary>
		/// Holds an AlbumType value as an int, and the AlbumType property maps any unknown number
		/// back to AlbumsOnly.
		/// </summary>
		protected int				_AlbumType = 0;
		protected bool				_RootAlbum = false;
		protected TreeNode			_TreeNode = null;

		#region CTOR's

		public PhotoAlbum(string path) : this( path ,"")
		{
		}

        public PhotoAlbum(string path,string guid)
            : base(path, guid)
		{
			// This constructor takes LastWrite from the directory's own timestamp, while the
			// three-argument one uses the value passed in.
			DirectoryInfo di = new DirectoryInfo(path);
			this.LastWrite = di.LastWriteTime;
			this._List = new ArrayList();
			this._RootAlbum = false;
			this._AlbumType = (int)TorlaRo.AlbumType.AlbumsOnly;
		}
        public PhotoAlbum(string path, string guid, DateTime lastwrite)
            : base(path, guid, lastwrite)
		{
			this._List = new ArrayList();
			this._RootAlbum = false;
			this._AlbumType = (int)TorlaRo.AlbumType.AlbumsOnly;
		}



        #endregion


        #region Accessor Properties

		#region Access Modifiers

        public override int Count
        {
            get { return this._List.Count; }
        }
		public int AlbumCount
		{
			get
			{
                int c = 0;
				foreach( PhotoItem pi in this._List )
					if( pi.IsAlbum ) c++;
				return c;
			}
		}
		public int RemoteAlbumCount
		{
			get
			{
                int c = 0;
				foreach( PhotoItem pi in this._List )
					if( pi.IsAlbum && pi.Remote ) c++;
			return c;
			}
		}
		public int PhotoCount
		{
			get
			{
                int c = 0;
				foreach( PhotoItem pi in this._List )
					if( pi.IsPhoto  ) c++;
				return c;
			}
		}
		public int RemotePhotoCount
		{
			get
			{
                int c = 0;
				foreach( PhotoItem pi in this._List )
					if( pi.IsPhoto && pi.Remote  ) c++;
				return c;
			}
		}

		public List<Photo> RemotePhotos
		{
			get
			{
				List<Photo> r=new List<Photo>();
				foreach( PhotoItem pi in this._List )
					if( pi.IsPhoto && pi.Remote  ) r.Add(pi as Photo);
				return r;
			}
		}

		
		
        #endregion

		#region AccessorMethods

		public override PhotoItem this[int i] 
		{
			get 
			{
				// Out-of-range indexes give null instead of throwing, unlike the base PhotoItem
				// indexer, which throws for any index but 0.
				if (i < 0)
					return null;

				if (i >= this._List.Count)
					return null;

				return (PhotoItem)this._List[i];
			}
		}

		#endregion

		public TreeNode Node
		{
			set{ this._TreeNode = value;}
		    get{ return this._TreeNode;}
		}

		[Browsable(false)]
		public bool RootAlbum
		{
			set{ this._RootAlbum = value;}
			get{ return this._RootAlbum;}
		}

		[Browsable(false)]
		public int Type
		{
			set{ this._AlbumType	= value;}
			get{ return this._AlbumType;}
		}

		public AlbumType AlbumType
		{
			get
			{
				AlbumType t = TorlaRo.AlbumType.AlbumsOnly;
                if (this._AlbumType == (int)TorlaRo.AlbumType.AlbumsPhotos)
                {
                   t = TorlaRo.AlbumType.AlbumsPhotos;
                } else if (this._AlbumType == (int)TorlaRo.AlbumType.PhotosOnly)
                {
                   t = TorlaRo.AlbumType.PhotosOnly;
                }
				return t;

			}
		}
        public override String Caption
        {
            get
            {
                return System.IO.Path.GetFileName(this.Path);
            }
        }

        public override String CaptionSafe
        {
            get
            {
                if (this.SafeNameRegex != null)
                {
                    string str = this.SafeNameRegex.Replace(System.IO.Path.GetFileName(this.Path), " ");
                    return str;
                }
                else
                {
                    return System.IO.Path.GetFileName(this.Path);
                }
            }
        }

		#endregion

		public override int GetHashCode() 
		{
			// Mixes Remote, LastWrite and the counts of remote child albums and photos, so adding
			// or removing a remote child changes the hash.
			int h = this.Remote.GetHashCode() ^ 
				this.LastWrite.GetHashCode() ^ 
				(this.RemoteAlbumCount ) ^ 
				(this.RemotePhotoCount ) ;

			return h;
		}

		public bool HasPhotos()
		{
			foreach ( PhotoItem pi in this._List )
			{
				if ( pi.IsPhoto && pi.Remote  )
					return true;
			}
			return false;
		}

		public string KeyPhotoGuid()
		{
            string key = "";
            // Returns the Guid of the first photo in list order. It returns an empty string when
            // the album type is AlbumsOnly or no child is a photo.
            if (this.AlbumType != TorlaRo.AlbumType.AlbumsOnly)
                if (this._List != null && this._List.Count > 0)
                    foreach (PhotoItem photo in this._List)
			        {
                        if (photo.IsPhoto)
                        {
                            key = photo.Guid;
                            break;
                        }
			        }
            
            return key;
		}

		#region Overrides
		/// <summary>
		/// Searches depth-first, checking the album itself and then each child through its own
		/// FindMember, so the first match in list order at any depth wins.
		/// </summary>
		internal override PhotoItem FindMember(string path )
		{
			if ( path.ToLower() == this.Path.ToLower() ) 
				return this; 

			int i=0;
			PhotoItem pi;
			while(true)
			{
				if ( i >= this.Count ) 
					break; 
				
				pi = this[i].FindMember(path); 
				
				if ( pi != null) 
					return pi;
				
				i++;
			}
			return null;
		}
		#endregion

		#region AccessMethods

		
		
		public virtual void Add(PhotoItem pi)
		{
			// Should not have duplicates in the album ( for now anyway )
			if (this.FindMember(pi.Path) != null)
			{
				PhotoAlbum.log.InfoFormat("Add - Not adding photo item [{0}] to album [{1}] because already exists in album",
					pi.Path, this.Caption);
				return;
			}
			// Remove throws IndexOutOfRangeException when the old parent's list lacks the item, so
			// Parent must always match list membership.
			if(pi.Parent != null)
				pi.Parent.Remove( pi );

			pi.Parent = this;

			if ( this.Blinqed )
				pi.Blinqed = true;
			else
				pi.Blinqed = false;

			this._List.Add( pi );

            // The new item sits at the end of the list until SortItem moves it among the already
            // ordered children.
            this.SortItem(pi);
		}
		internal virtual void Remove(PhotoItem pi)
		{
			if ( pi == null ) return;
			int idx = this._List.IndexOf( pi );
			if ( idx < 0 ) throw new IndexOutOfRangeException( "PhotoItem index was out of range.");
			this._List.RemoveAt( idx );
			pi.Parent = null;
		}

		public void Sort(PhotoItem pi)
		{
			this.SortItem( pi );
		}
		/// <summary>
		/// Assumes every other child is already in order, so one move is enough to put pi in place.
		/// </summary>
		protected virtual void SortItem(PhotoItem pi)
		{
			int currIdx = this._List.IndexOf( pi);
			int newIdx = this.GetNewIdx( currIdx );
			if ( currIdx != newIdx )
			{
				this.MoveItem( pi, currIdx, newIdx );
			}
		}
		
		protected int GetNewIdx( int idx )
		{
			// Moving toward the front is tried first, and an upward position is looked for only
			// when the item need not go lower.
			int ret = this.GetNewIdxDown( idx );
			if ( ret != idx ) return ret;
			ret = this.GetNewIdxUp( idx );
			return ret;
		}

		protected int GetNewIdxDown( int idx ) //only evalutates lower items
		{
			PhotoItem pi = this[idx];
			// Walks toward the front and stops just past the first earlier item that compares at
			// or below pi. Example: in [A, C, D, B] with B at 3, D and C compare above B but A
			// does not, so 1 is returned.
			for ( int i = idx; i > 0; i-- )
			{
				if ( this[i-1].CompareTo(pi) <= 0 )
					return i;
			}
			return 0;
		}

		protected int GetNewIdxUp( int idx ) //only evalutates higher items
		{
			PhotoItem pi = this[idx];
			// Stops at the last position whose next item compares at or above pi. Example: in [B,
			// A, C] with B at 0, A is below B and C is not, so 1 is returned, and MoveItem yields
			// [A, B, C].
			for ( int i = idx; i < this.Count - 1; i++ )
			{
				if ( this[i+1].CompareTo( pi ) >= 0)
					return i;						
			}
			return this.Count - 1;
		}

		protected void MoveItem(PhotoItem pi, int currIdx, int newIdx)
		{
			// The insert index refers to the list after removal, which matches both results.
			// Downward targets lie below the removed slot, and GetNewIdxUp counts the slot being
			// vacated.
			this._List.RemoveAt( currIdx );
			this._List.Insert( newIdx, pi );

			// update the index of the moved item
			pi.childIndex = newIdx;
		}

		#endregion ObjectMethods

		private String TypeToString( int type )
		{
			switch( type )
			{
				case (int)TorlaRo.AlbumType.AlbumsOnly:
					return TorlaRo.AlbumType.AlbumsOnly.ToString();
				case (int)TorlaRo.AlbumType.AlbumsPhotos:
					return TorlaRo.AlbumType.AlbumsPhotos.ToString();
				case (int)TorlaRo.AlbumType.PhotosOnly:
					return TorlaRo.AlbumType.PhotosOnly.ToString();
				default:
					break;
			}
			return "InvalidType";
		}
		protected override void Dispose(bool disposing)
		{
            // Each child is disposed before the album's own watcher is released by the base class.
            for (int i = 0; i < this._List.Count; i++)
            {
                this[i].Dispose();
            }
            base.Dispose(disposing);
        }

		#region Overrides

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(Caption);
			return sb.ToString();
		}
		#endregion
	}
}
