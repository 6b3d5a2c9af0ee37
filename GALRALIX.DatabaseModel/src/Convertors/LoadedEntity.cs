/*
 * Represents one entity record from a stored conversion file and loads its contents on request.
 * GetInstance reads a fixed sequence of little-endian fields from the stream through MyConvert,
 * splits the stored name into a path and a name, and works out a location label from the header
 * tag. LoadData later finds the storage stream named in the record, reads the entity bytes from
 * the given position, and keeps them as the Data this class returns.
 */
using System;
using System.IO;

using GALRALIX.DatabaseModel.Storage;

namespace GALRALIX.DatabaseModel.Convertors
{
	public class LoadedEntity : DeviceEntity
	{
		protected byte[] _binary;

		#region Data
		public string    fileWord;
		public uint      more = 0;
		public ushort    flags = 0;
		public ushort    miscFlags = 0; 
		public uint      creator = 0;
		public uint      modNum = 0;
		public string    hash;
		public uint      streamOffset = 0;
		public string    streamName;
		public short     card = 0;
		public int       locationType = 0;
		public int       dwType = 0;
		public string    identifier;

		public bool      needToRead = false;
		#endregion

		/// <summary>
		/// Returns the bytes from LoadData, not the base _data buffer, so it is null until LoadData
		/// runs.
		/// </summary>
		public override byte[] Data
		{
			get { return this._binary; }
		}

		#region Tor
		private LoadedEntity()
		{}
		#endregion

		#region Helpers

		// Note: the size and position may be not valid to current storage FS.
		public byte[] LoadData(IWrapper istorageWrapper, uint size, uint position, bool isFull)
		{
			byte[] bb = null;

			// Only the first FileObject whose name equals streamName is read; if none matches, an
			// empty array is stored.
			for (int x = 0; x < istorageWrapper.FileObjectsCollection.Count; x++)
			{
				string sc = this.streamName;
				if (istorageWrapper.FileObjectsCollection.Item(x).FileName == sc)
				{
					// The stream is opened for exclusive read-write, then closed and cleared after
					// the read, so no open handle is left on the FileObject.
					istorageWrapper.FileObjectsCollection.Item(x).FileStream = istorageWrapper.Storage.OpenStream(istorageWrapper.FileObjectsCollection.Item(x).FileName, (uint)STGM.SHARE_EXCLUSIVE | (uint)STGM.READWRITE);
					istorageWrapper.FileObjectsCollection.Item(x).FileStream.Position = (long)position;
					
                    // With isFull the whole stream length is requested from position;
                    // readByteStream clamps it to the bytes that remain, so a length of 1000 at
                    // position 200 reads 800.
                    int len = isFull ? (int)istorageWrapper.FileObjectsCollection.Item(x).FileStream.Length : (int)size;
					
                    // _size becomes the count actually read, replacing the size taken from the
                    // record.
                    _size = MyConvert.readByteStream(istorageWrapper.FileObjectsCollection.Item(x), (uint)len, out bb);
					
                    istorageWrapper.FileObjectsCollection.Item(x).FileStream.Close();
					istorageWrapper.FileObjectsCollection.Item(x).FileStream = null;
					
                    break;
				}
			}

			if (bb == null)
				bb = new byte[0];
			this._binary = bb;
			return bb;
		}

		public static DeviceEntityType GetType(int iType)
		{
			return null;
		}
		#endregion

		#region Static GetInstance

        /// <summary>
        /// Field order and widths define the record format: 41 bytes before the name, then 260 name
        /// bytes (34 with the Palm header), then 76 more, giving 377 bytes per record, or 151 with
        /// the Palm header.
        /// </summary>
        public static LoadedEntity GetInstance(Stream stream, string head, bool crypted)
        {
			LoadedEntity entity = new LoadedEntity();

			entity.fileWord =	MyConvert.readString(stream, 5);
			entity.more =		MyConvert.readInt32(stream);
			entity.flags =		MyConvert.readInt16(stream);
			entity.miscFlags =	MyConvert.readInt16(stream);

			int _t =            (int)MyConvert.readInt32(stream);
            entity.dwType = _t;

			entity.creator =	MyConvert.readInt32(stream);
			entity._version =	new Version((int)MyConvert.readInt16(stream),0);
			entity.modNum =		MyConvert.readInt32(stream);
			entity._create =	MyConvert.convertIntToDateTime(MyConvert.readInt32(stream));
			entity._modify =	MyConvert.convertIntToDateTime(MyConvert.readInt32(stream));

			uint bkTime =		MyConvert.readInt32(stream);
			// The NO_BACKUP value maps to DateTime tick 0 instead of a converted time.
			entity._backup =	(bkTime == MyConvert.NO_BACKUP) ? new DateTime(0) : MyConvert.convertIntToDateTime(bkTime);
			entity._index =		MyConvert.readInt16(stream);

			int namelen =		MyConvert.MAX_NAME_LENGTH;
            if (head == MyConvert.PALM_HEADER)
                namelen = MyConvert.PALM_HEADER_LENGTH;

			// The name is decoded with the default encoding and cut at its first null.
			string name =		MyConvert.CleanString(MyConvert.readStringLocale(stream, namelen));
			string path =		"";

			// Everything up to and including the last backslash becomes the path, so "Docs\a.txt"
			// gives the path "Docs\" and the name "a.txt"; with no backslash the path stays empty.
			int i =				name.LastIndexOf('\\');
			if (i != -1)
			{
				path = name.Substring(0, i+1);
				name = name.Substring(i+1, name.Length-i-1);
			}

			entity._name =		name;
			entity._path =		path;
			
			entity.card =		(short)MyConvert.readInt16(stream);
			entity.locationType =	(int)MyConvert.readInt32(stream);
			entity.hash =		MyConvert.readString(stream, 40);
			entity.identifier =	MyConvert.CleanString(MyConvert.readString(stream, 12));
			entity._size =		(int)MyConvert.readInt32(stream);
			entity.streamName =	MyConvert.CleanString(MyConvert.readString(stream, 10));
			entity.streamOffset =	MyConvert.readInt32(stream);
            entity._locs = GetFileLocation(entity.locationType, entity.more, entity.dwType, head);            
            string fail = "Fail";
			// A record can be skipped only under the WinCE header, when its identifier starts with
			// "Fail"; under every other header needToRead is true.
			entity.needToRead = head == MyConvert.WINCE_HEADER ? !(entity.identifier.StartsWith(fail)) : true;     
			entity._desc = "";

			// Because _hash is set from the stored hex string, CalculateHash never replaces it; a
			// malformed string yields 16 zero bytes.
			entity._hash = MyConvert.ConvertHashStringToBytes(entity.hash);

            return entity; 
		}
			
		#endregion

        public static string GetFileLocation(int locationType, uint more, int dwType, string head)
        {

            // Any header other than WinCE or the two Palm tags keeps the default "RAM".
            string location = "RAM";
            if (head == MyConvert.WINCE_HEADER)
            {
                // Checks run in priority order: a ROM flag wins over card, and card (bit 0 of
                // more) wins over database (bit 1), so more = 3 gives "Card".
                if (((dwType & MyConvert.FILE_ATTRIBUTE_INROM) != 0) || ((locationType & MyConvert.FILE_ATTRIBUTE_ROMMODULE) != 0))
                    location = "ROM";
                else if ((more & MyConvert.MASK_RAM) != 0 )
                    location = "Card";
                else if ((more & 2) != 0)
                    location = "Database";
                else if ((dwType != 0))
                    location = "RAM";
            }
            if (head == MyConvert.PALM_HEADER || head == MyConvert.PALM_DEMO_HEADER)
            {
                // For Palm headers only the parity of locationType counts: 3 gives "RAM" and 4
                // gives "ROM".
                if ((locationType % 2) == 0)
                {
                    location = "ROM";
                }
                else
                {
                    location = "RAM";
                }
            }
            return location; 
        }
	}
}
