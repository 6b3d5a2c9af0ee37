/*
 * A single stored datum. Text and numbers are kept as a string in the data field. Image, Sound and
 * Binary content lives in one of three byte stores chosen by StorageType, and the field then holds
 * the MD5 hex of the bytes. The Data setter encodes or writes the content and raises the
 * value-changed notification. Readers get bytes back through the reference-counted OpenStream and
 * CloseStream pair that ByteData and Image use.
 */
namespace GALRALIX.DatabaseModel.Database
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;
	using System.Diagnostics;
	using System.Xml.Serialization;

	using GALRALIX.DatabaseModel.Disk;
	using RennoVia.Controls;

	public class Value : DataEntity, ICloneable, IComparable 
	{
		[XmlIgnoreAttribute]
		public Node Node
		{
			get
			{
				return node;
			}
			set
			{
				node = value;
			}
		}
		private Node node = null;
        public StorageType StorageType
        {
            get
            {
                return storageType;
            }
            set
            {
                storageType = value;
            }
        }

		private StorageType storageType = StorageType.Data;

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		private string name = ".binary";

		private DataType type;

		public DataType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		/// <summary>
		/// Exposes the raw data field: the text or number string, or the MD5 hex once binary
		/// content has been stored.
		/// </summary>
		public string Link
		{
			get
			{
				return data;
			}
			set
			{
				data = value;
			}
		}
		private string data = null;

		public Hashes Hash
		{
			get
			{
				return hash;
			}
			set
			{
				hash = value;
			}
		}

		private Hashes hash = new Hashes();

		/// <summary>
		/// Position of the value's bytes in the node's external storage; 0 means nothing has been
		/// written there yet.
		/// </summary>
		private long offset_ = 0;
		public long Offset
		{
			get
			{
				return offset_;
			}
			set
			{
				offset_ = value;
			}
		}

		/// <summary>
		/// Reading gives text as its string, a number as long, an image as Image and other binary
		/// content as its bytes.
		/// </summary>
		[XmlIgnoreAttribute]
		public object Data
		{
			get
			{
				switch (this.Type)
				{
					case DataType.Image :
						return this.Image;
					case DataType.Sound :
					case DataType.Binary :
						return this.ByteData;
					case DataType.Number :
						return this.Number;
					default :
						return data;
				}
			}
			set
			{
				switch (this.Type)
				{
					case DataType.Text :
					case DataType.RtfText :
					case DataType.MailText :
						string temp_string = value.ToString();
						byte[] buff;
						// The shared encoding is set to Unicode only when none is chosen, used to
						// encode the text, and put back afterwards, so it is unchanged once the
						// setter returns.
						Encoding oldEncoding = StreamTextView.CurrentEncoding;

						if (StreamTextView.CurrentEncoding == null)
						{
							StreamTextView.CurrentEncoding = Encoding.Unicode;
						}

						buff = StreamTextView.CurrentEncoding.GetBytes(temp_string.ToCharArray());

						data = StreamTextView.ConvertANSIString(buff, 0, buff.Length, false);

						StreamTextView.CurrentEncoding = oldEncoding;
					break;
					case DataType.Image :
					case DataType.Sound :
					case DataType.Binary :
						byte[] bytes = (byte[])value;

                        // View content goes to the model's view storage under this value's id.
                        // External content goes to a new stream in the node's ExtStorage, except
                        // empty bytes, which leave Offset at 0. Data content goes to the node's
                        // wrapper under its physical name plus this value's Name.
                        if (this.storageType == StorageType.View)
                        {
                            Stream stream = Stream.Null;
                            try
                            {
                                stream = Common.Model.ViewStorage.GetWriteStream(id.ToString());
                                stream.Write(bytes, 0, bytes.Length);
                            }
                            finally
                            {
                                stream.Close();
                            }
                        }
                        else if (this.storageType == StorageType.External)
                        {
                            if (bytes.Length != 0)
                            {
                                Stream stream = CreateWriteStream();
                                try
                                {
                                    stream.Write(bytes, 0, bytes.Length);
                                }
                                finally
                                {
                                    stream.Close();
                                }
                            }
                        }
                        else
                        {
                            node.Wrapper.SaveToStream(node.PhisicalName + name, bytes);
                        }
                        // Runs for every storage path, so the hashes and the data field are set
                        // even for empty bytes.
                        setHash(bytes);
					break;
					case DataType.Number :
						// The unboxing cast needs a boxed int, so a boxed long throws
						// InvalidCastException; 42 is stored as the string "42".
						int val = (int)value;
                        data = val.ToString();
						break;
					default :
						throw new System.NotImplementedException();
				}

				Common.Data.OnValueChanged(this);
			}
		}

		/// <summary>
		/// The content as bytes: binary content read from its storage, text encoded the way the
		/// Data setter decodes it. Null for a value without content.
		/// </summary>
		[XmlIgnoreAttribute]
		public byte[] ByteData
		{
			get
			{
				switch (this.Type)
				{
					case DataType.Image :
					case DataType.Sound :
					case DataType.Binary :
						MemoryStream memStream = new MemoryStream();
						// Paired with CloseStream in finally, so the reference count drops back
						// even when copying fails.
						this.OpenStream();
						try
						{
							Utils.Copy(this.Stream, memStream);
						}
						finally
						{
							this.CloseStream();
						}
						return memStream.ToArray();
					default :
						if (data == null)
						{
							return null;
						}
						Encoding encoding = (StreamTextView.CurrentEncoding == null) ? Encoding.Unicode : StreamTextView.CurrentEncoding;
						return encoding.GetBytes(data);
				}
			}
		}

		[XmlIgnoreAttribute]
		public Stream Stream
		{
			get
			{
				return stream_;
			}
		}

		[XmlIgnoreAttribute]
		public long Number
		{
			get
			{
				if (this.Type == DataType.Number)
				{
					// Parses the stored decimal string, so "42" gives 42.
					return Convert.ToInt64(data, 10);
				}
				else
				{
					throw new NotSupportedException("Value type is not number");
				}
			}
		}

		[XmlIgnoreAttribute]
		public Image Image
		{
			get
			{
				if (this.Type == DataType.Image)
				{
					try
					{
						this.OpenStream();

						MemoryStream memStream = new MemoryStream();

						Utils.Copy(this.Stream, memStream);

						return Image.FromStream(memStream);
					}
					finally
					{
						this.CloseStream();
					}
				}
				else
				{
					throw new NotSupportedException("Value type is not image");
				}
			}
		}

        public Stream CreateWriteStream()
        {
            // Because the Data setter's External path comes here, setting binary Data a second
            // time on an External value that already has an offset throws.
            if (0 != offset_)
            {
                throw new Exception("Can create WriteCryptoStream for not empty Value");
            }

            Stream stream = Stream.Null;

            try
            {
                // The new stream's offset is recorded before wrapping, so OpenStream can later
                // reopen the same bytes through ReadCryptoStream.
                GALRALIX.DatabaseModel.Disk.LDOStorage.Stream ldoStream = this.node.ExtStorage.CreateStream();
                offset_ = ldoStream.StreamOffset;
                stream = new WriteCryptoStream(ldoStream);
            }
            catch
            {
                stream.Close();
                throw;
            }

            return stream;
        }

		/// <summary>
		/// Reference-counted under a lock on this value. The first open creates the stream for the
		/// storage type; later opens share it and rewind it, so nested readers each start at byte
		/// 0. Every call needs a matching CloseStream.
		/// </summary>
		public void OpenStream()
		{
			lock (this)
			{
				++streamRefsCount_;

				if (stream_ == Stream.Null)
				{
					// Text and number values leave the stream at Stream.Null but still count the
					// open.
					switch (this.Type)
					{
						case DataType.Image :
						case DataType.Sound :
						case DataType.Binary :
							{
                                if (StorageType == StorageType.Data)
                                {
                                    stream_ = this.node.Wrapper.GetReadStream(node.PhisicalName + name);
                                }
                                else if (StorageType == StorageType.External)
                                {
                                    if (offset_ != 0)
                                    {
                                        stream_ = new ReadCryptoStream(this.node.ExtStorage.OpenStream(offset_));
                                    }
                                    else
                                    {
                                        // An external value with nothing written reads as empty.
                                        stream_ = new ReadCryptoStream(Stream.Null);
                                    }
                                }
                                else
                                {
                                    stream_ = Common.Model.ViewStorage.GetReadStream(id.ToString());
                                }
							}
							break;
						default :
							break;
					}
				}
				else
				{
					stream_.Seek(0, SeekOrigin.Begin);
				}
			}
		}

		public void CloseStream()
		{
			lock (this)
			{
				// Only the last close, such as the second of two nested opens, closes the shared
				// stream and resets it to Stream.Null for the next open.
				streamRefsCount_--;
				
				if (0 == streamRefsCount_)
				{
					stream_.Close();
					stream_ = Stream.Null;
				}
			}
		}

		private int streamRefsCount_ = 0;
		private Stream stream_ = Stream.Null;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public Value(object data, DataType type, StorageType storageType, Node node)
		{
            // Node, storage type and type are set before Data because the setter dispatches on
            // type and storage and may write through the node.
            this.node = node;
            this.storageType = storageType;
			this.type = type;
			this.Data = data;
		}

		/// <summary>
		/// The storage type stays at the Data default, so binary content is written through the
		/// node's wrapper.
		/// </summary>
		public Value(object data, DataType type, Node node)
		{
			this.node = node;
			this.type = type;
			this.Data = data;
		}

		public Value(Node node)
		{
			this.node = node;
		}

		public Value()
		{
		}

		/// <summary>
		/// Return value of value
		/// </summary>
		public override string ToString()
		{
			if (null != data)
			{
				return data.ToString();
			}
			else
			{
				return string.Empty;
			}
		}

		public void Clear()
		{
		}

		/// <summary>
		/// Both digests are written as lowercase hex, two characters per byte: 32 characters for
		/// MD5 and 40 for SHA1. The MD5 string also replaces the data field.
		/// </summary>
		private void setHash(byte[] bytes)
		{
			MD5 md5 = MD5.Create();
			
			byte[] calcmd5 = md5.ComputeHash(bytes);

			SHA1 sha1 = SHA1.Create();

			byte[] calcsha1 = sha1.ComputeHash(bytes);

			// Creates a string containing the results of the algorithm in hexadecimal string format.
			StringBuilder sBuilder = new StringBuilder("");             
			foreach (byte b in calcmd5)
			{    
				sBuilder.Append(b.ToString("x2"));
			}

			this.hash.MD5 = sBuilder.ToString();

			sBuilder = new StringBuilder("");
			foreach (byte b in calcsha1)
			{    
				sBuilder.Append(b.ToString("x2"));
			}

			this.hash.SHA1= sBuilder.ToString();

			this.data = hash.MD5;
		}

		protected void CopyTo(ref Value clone)
		{
			clone.storageType = this.storageType;
			clone.type = this.type;
			clone.data = this.data;
			clone.hash = this.hash;
			clone.node = this.node;
		}

		public override object Clone()
		{
			// Only non-binary values can be cloned; the clone gets the same node, hash, type,
			// storage type and string.
			if (this.Type == DataType.Binary || this.Type == DataType.Image || this.Type == DataType.Sound)
			{
				Trace.WriteLine("[ERROR]: object with type Binary or Image or Sound can't be clone");
				throw new InvalidOperationException("[ERROR]: object with type Binary or Image or Sound can't be clone");
			}

			Value value = new Value(null);
			DataEntity entity = value;
			base.CopyTo(ref entity);
			this.CopyTo(ref value);
			return value;
		}

		public override int CompareTo(object obj)
		{
			Value value = obj as Value;

			// Two numbers compare numerically and anything else compares by string. For example,
			// 10 against 9 is positive as numbers but negative as text, since "10" sorts before
			// "9". A non-Value argument compares as equal.
			if (value != null)
			{
				if (value.Type == DataType.Number && this.Type == DataType.Number)
				{					
					return this.Number.CompareTo(value.Number);
				}
				else
				{
					return this.ToString().CompareTo(value.ToString());
				}
			}
			else
			{
				return 0;
			}
		}
	}
}
