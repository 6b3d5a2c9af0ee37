/*
 * Pairs a bitmap with a file name and a database node; the bitmap is fixed at construction, while
 * the name and node can be reassigned later.
 */
namespace GALRALIX
{
	using System.Drawing;

	using GALRALIX.DatabaseModel;
	using Database = GALRALIX.DatabaseModel.Database;

	public class NamedBitmap
	{
		private Bitmap bitmap;
		private string filename;
		private Database.Node node;

		public NamedBitmap(string filename, Bitmap bitmap, Database.Node node)
		{
			this.filename = filename;
			this.bitmap = bitmap;
			this.node = node;
		}

		public Bitmap Bitmap
		{
			get { return bitmap; }
		}
		public string FileName
		{
			get { return filename; }
			set { filename = value; }
		}
		public Database.Node Node
		{
			get { return node; }
			set { node = value; }
		}
	}
}
