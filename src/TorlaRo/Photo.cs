/*
 * Represents a single image file in the album tree as a leaf PhotoItem. Its caption is its file
 * name, and it can only find itself by path.
 */
#define USE_TRACE

using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Security.Permissions;

namespace TorlaRo
{
	[FileIOPermissionAttribute(SecurityAction.Demand, Unrestricted = true)]
	public class Photo : PhotoItem, IDisposable
	{
		public Photo(string path, string guid, DateTime lastwrite ) : base(path,guid,lastwrite)
        {
        }

        #region Accessor Properties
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
                    // Each ;, : or ? in the file name becomes a space, so a:b.jpg gives a b.jpg.
                    string str = this.SafeNameRegex.Replace(System.IO.Path.GetFileName(this.Path), " " );
                    return str;
                }
                else
                {
                    return System.IO.Path.GetFileName(this.Path);
                }
            }
        }
		#endregion
		protected override void Dispose(bool disposing)
		{
			base.Dispose(true);
		}
		internal override PhotoItem FindMember(string path )
		{
			// Both paths are lower-cased before comparing, so C:\Pics\A.JPG matches c:\pics\a.jpg,
			// and any other path returns null.
			if ( path.ToLower() == this.Path.ToLower() ) 
				return this;
			
			return null;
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
