/*
 * Reads a DES-encrypted XML dump of a fixed five-table schema and passes its contents on for
 * conversion. VersionControl decrypts the named file into the _dataset field through
 * ReadEncrypted, and a non-null result marks the file as this format. Open reads that field, so
 * VersionControl must run first and succeed. Open replaces each IMAGE or OLE cell's base64 text
 * with the lowercase hex MD5 of its bytes, stores the bytes under that hash and the rewritten XML
 * under "data", then hands both to CellConvertor before calling ConverterManager.ConvertFile. The
 * remaining members copy, restore, detect or delete the .csz and .csz.md5 files and their .backup
 * copies.
 */
using System;
using System.IO;
using System.Data;
using System.Security.Cryptography;

namespace GALRALIX.Converter
{
  public class CryptedFormat0_9 : GALRALIX.DatabaseModel.Disk.IDBFormat
  {
    #region DES Const
    /// <summary>
    /// Suffix added after the document or hash extension to name a backup; SaveAsObsolete and
    /// UnSaveObsolete also strip it repeatedly from the end of the incoming name.
    /// </summary>
    private const string OBSOLETE = ".backup";
    private const string DOCUMENT = ".csz";
    private const string MD5 = ".md5";
    /// <summary>
    /// Key and IV given to both the DES encryptor and decryptor; each is 8 bytes, the DES block
    /// size, and a file only decrypts with the same pair it was written with.
    /// </summary>
    private byte[] _key =		{ 0, 0, 0, 0, 0, 0, 0, 0 };
    private byte[] _IV =		{ 4, 5, 6, 7, 8, 9, 10, 11 };

    #endregion

    /// <summary>
    /// Decrypted dataset shared across calls: VersionControl sets it, and Open and WriteEncrypted
    /// read it; it is reset to null at the start of every probe.
    /// </summary>
    private DataSet _dataset = null;
    private string backupFile = null;

    public CryptedFormat0_9()
    {
    }

    #region Obsolete backup and deletion

    /// <summary>
    /// Paths are built from the directory and the name with its last extension dropped, so
    /// "C:\docs\report.xyz" yields "C:\docs\report.csz" and "C:\docs\report.csz.md5"; each is
    /// deleted only if it exists, so missing files are skipped without error.
    /// </summary>
    private void DeleteFiles(string name)
    {
      string file_name		= Path.GetFileNameWithoutExtension(name);
      string file_directory	= Path.GetDirectoryName(name);

      // A bare file name has an empty directory, which stays empty so the paths resolve against
      // the current directory instead of starting with a backslash.
      file_directory	= ((file_directory == null || file_directory == string.Empty) ? "" : file_directory+"\\");
      
      // Delete the original files in the directory working directory.
      if (File.Exists(file_directory + file_name + DOCUMENT))
      {
        File.Delete(file_directory + file_name + DOCUMENT);
      }

      if (File.Exists(file_directory + file_name + ".csz"+MD5))
      {
        File.Delete(file_directory + file_name + ".csz"+MD5);
      }
    }

    #endregion

    #region Dataset construction routully

    /// <summary>
    /// Create the datset for this solution. It always create the same dataset.
    /// </summary>
    /// <returns>DataSet</returns>
    private DataSet EmptyDataSet()
    {
      // Each DataRelation built with this constructor also creates a foreign key, so while
      // constraints are enforced a child IDNode, IDColumn, IDRow or IDValue must match an existing
      // parent ID or be null; both sides are Int32 because a relation needs matching column types.
      DataSet dataSet		= new DataSet();

      #region Creates the tables
      //Nodes
      DataTable Nodes		= new DataTable("Nodes");
      Nodes.Columns.Add("Title");
      Nodes.Columns.Add("ID");
      Nodes.Columns["ID"].DataType			= System.Type.GetType("System.Int32");
      Nodes.Columns["ID"].AutoIncrement		= true;
      // Node IDs start at 1, while every other table starts at 0, so the first added Nodes row
      // gets 1 and the first Columns row gets 0.
      Nodes.Columns["ID"].AutoIncrementSeed	=1;
      Nodes.PrimaryKey						= new DataColumn[] {Nodes.Columns["ID"]};
      Nodes.Columns.Add("IDNode");
      Nodes.Columns["IDNode"].DataType		= System.Type.GetType("System.Int32");
      // IDNode and Type fall back to 0 when a row is added without them.
      Nodes.Columns["IDNode"].DefaultValue	= 0;
      Nodes.Columns.Add("Type");
      Nodes.Columns["Type"].DataType		= System.Type.GetType("System.Int32");
      Nodes.Columns["Type"].DefaultValue	= 0;
      dataSet.Tables.Add(Nodes);
		
      //Columns
      DataTable Columns		= new DataTable("Columns");
      Columns.Columns.Add("ID");
      Columns.Columns["ID"].DataType		= System.Type.GetType("System.Int32");
      Columns.Columns["ID"].AutoIncrement	= true;
      Columns.Columns["ID"].AutoIncrementSeed	=0;
      Columns.PrimaryKey						= new DataColumn[] {Columns.Columns["ID"]}; 
      Columns.Columns.Add("IDNode");
      Columns.Columns["IDNode"].DataType		= System.Type.GetType("System.Int32");
      Columns.Columns.Add("Title");
      dataSet.Tables.Add(Columns);

      //relation NodesColumns
      DataRelation NodesColumns					= new DataRelation("NodesColumns",
        Nodes.Columns["ID"],Columns.Columns["IDNode"]);
      dataSet.Relations.Add(NodesColumns);

      //Rows
      DataTable Rows		= new DataTable("Rows");
      Rows.Columns.Add("ID");
      Rows.Columns["ID"].DataType			= System.Type.GetType("System.Int32");
      Rows.Columns["ID"].AutoIncrement	= true;
      Rows.Columns["ID"].AutoIncrementSeed	=0;
      Rows.PrimaryKey							= new DataColumn[] {Rows.Columns["ID"]}; 
      Rows.Columns.Add("IDNode");
      Rows.Columns["IDNode"].DataType		= System.Type.GetType("System.Int32");
      dataSet.Tables.Add(Rows);

      //relation NodesRows
      DataRelation NodesRows					= new DataRelation("NodesRows",
        Nodes.Columns["ID"],Rows.Columns["IDNode"]);
      dataSet.Relations.Add(NodesRows);

      DataTable Values		= new DataTable("Values");
      Values.Columns.Add("ID");
      Values.Columns["ID"].DataType			= System.Type.GetType("System.Int32");
      Values.Columns["ID"].AutoIncrement	= true;
      Values.Columns["ID"].AutoIncrementSeed	=0;
      Values.PrimaryKey							= new DataColumn[] {Values.Columns["ID"]}; 
      Values.Columns.Add("IDColumn");
      Values.Columns["IDColumn"].DataType		= System.Type.GetType("System.Int32");
      Values.Columns.Add("IDRow");
      Values.Columns["IDRow"].DataType		= System.Type.GetType("System.Int32");
      Values.Columns.Add("Data");
      Values.Columns.Add("Type");
      // No DataType is set here, so Type is a string column; Open later parses its text as a
      // base-10 integer.
      Values.Columns["Type"].DefaultValue	= GALRALIX.DatabaseModel.DataType.STRING;
      dataSet.Tables.Add(Values);

      //relation exists between the columns, the rows and the values
      DataRelation ColumnsValues				= new DataRelation("ColumnsValues",
        Columns.Columns["ID"],Values.Columns["IDColumn"]);
      DataRelation RowsValues					= new DataRelation("RowsValues",
        Rows.Columns["ID"],Values.Columns["IDRow"]);
      dataSet.Relations.Add(ColumnsValues);
      dataSet.Relations.Add(RowsValues);

      //Bookmarks
      DataTable Bookmarks		= new DataTable("Bookmarks");
      Bookmarks.Columns.Add("ID");
      Bookmarks.Columns["ID"].DataType			= System.Type.GetType("System.Int32");
      Bookmarks.Columns["ID"].AutoIncrement		= true;
      Bookmarks.Columns["ID"].AutoIncrementSeed	=0;
      Bookmarks.PrimaryKey						= new DataColumn[] {Bookmarks.Columns["ID"]}; 
      Bookmarks.Columns.Add("IDNode");
      Bookmarks.Columns["IDNode"].DataType		= System.Type.GetType("System.Int32");
      Bookmarks.Columns.Add("Title");
      Bookmarks.Columns.Add("IDValue");
      Bookmarks.Columns["IDValue"].DataType		= System.Type.GetType("System.Int32");
      Bookmarks.Columns.Add("Anchor");
      Bookmarks.Columns.Add("Data");
      dataSet.Tables.Add(Bookmarks);

      //relation NodesBookmarks
      DataRelation NodesBookmarks				= new DataRelation("NodesBookmarks",
        Nodes.Columns["ID"],Bookmarks.Columns["IDNode"]);
      dataSet.Relations.Add(NodesBookmarks);

      //relation ValueBookmarks
      DataRelation ValuesBookmarks			= new DataRelation("ValuesBookmarks",
        Values.Columns["ID"],Bookmarks.Columns["IDValue"]);
      dataSet.Relations.Add(ValuesBookmarks);

      #endregion

      return dataSet;
    }

    #endregion

    #region Stream IO

    /// <summary>
    /// Writes in stream as encrypted.
    /// </summary>
    /// <param name="stream">Stream</param>
    private void WriteEncrypted(Stream stream)
    {
      DES deskey							= new DESCryptoServiceProvider();
      // The encryptor wraps the caller's stream, so the XML is encrypted as it is written.
      CryptoStream cs						= new CryptoStream(stream, deskey.CreateEncryptor(_key, _IV), CryptoStreamMode.Write);

      _dataset.WriteXml(cs);
      // FlushFinalBlock pads and writes the last partial DES block; without it the tail of the XML
      // is lost and decryption fails. The CryptoStream is not closed here, so the caller's stream
      // stays open for the caller to close.
      cs.FlushFinalBlock();
    }

    /// <summary>
    /// Read from an encrypted and returns the dataset.
    /// </summary>
    /// <param name="stream">Stream</param>
    /// <returns>DataSet</returns>
    private DataSet ReadEncrypted(Stream stream)
    {
      try
      {
        // Reading into the schema from EmptyDataSet lets the parsed rows fill those prebuilt
        // tables.
        DataSet data							= EmptyDataSet();

        DES deskey								= new DESCryptoServiceProvider();
        CryptoStream cs							= new CryptoStream(stream, deskey.CreateDecryptor(_key, _IV), CryptoStreamMode.Read);
        data.ReadXml(cs);
        return data;
      }
      catch
      {
        // Any failure, such as a padding error from a wrong key or malformed XML, becomes null,
        // which VersionControl treats as "not this format".
        return null;
      } 
    }

    #endregion

    #region IDBFormat Members

    public string GetVersion()
    {
      return "0.9";
    }

    public bool VersionControl(string name)
    {
      // Clearing first means a failed probe leaves null rather than the dataset from an earlier
      // file.
      _dataset							= null;

      FileStream fileStreamIn			= new FileStream(name, FileMode.OpenOrCreate, FileAccess.Read);

      _dataset							= ReadEncrypted(fileStreamIn);

      // ReadEncrypted catches its own errors, so once the file opens, this close is always
      // reached.
      fileStreamIn.Close();

      return (_dataset != null);
    }

    public void New(string name)
    {
    }

    public void Open(string name)
    {
      string file_name		= Path.GetFileNameWithoutExtension(name);
      string file_directory	= Path.GetDirectoryName(name);


      GALRALIX.DatabaseModel.Disk.DBObjects objects = new GALRALIX.DatabaseModel.Disk.DBObjects();
      // _dataset is only filled by VersionControl; without a successful probe first, this
      // dereferences null.
      DataTable vls = _dataset.Tables["Values"];

      

      foreach (DataRow dr in vls.Rows)
      {
        // The cell text is parsed as a base-10 integer, so "3" becomes 3 and a null cell gives 0;
        // non-numeric text throws FormatException and stops the whole Open.
        GALRALIX.DatabaseModel.DataType type = (GALRALIX.DatabaseModel.DataType)Convert.ToInt32((dr["Type"] as string), 10);

        byte[] file_in_data = null;

        #region Further Processing
        
        // Only IMAGE and OLE values carry base64 binary content; any other type leaves
        // file_in_data null and its cell unchanged.
        switch (type)
        {
          
          case GALRALIX.DatabaseModel.DataType.IMAGE:
          case GALRALIX.DatabaseModel.DataType.OLE:
            file_in_data = Convert.FromBase64String(dr["Data"] as string);

            break;
        }
        #endregion

        #region MD5

        if (file_in_data != null)
        {
          // Attaching with unique MD5.
          System.Security.Cryptography.MD5 md5		= System.Security.Cryptography.MD5.Create();
          // MD5 yields 16 bytes, which the loop turns into 32 lowercase hex characters; "x2" pads
          // each byte to two digits, so 0x0A becomes "0a".
          byte[] hash								= md5.ComputeHash(file_in_data);

          // Convert encoded bytes to string representation of hex. This is for some
          // future comparison algorithms
          System.Text.StringBuilder sb				= new System.Text.StringBuilder("");
          foreach (byte by in hash)
          {
            sb.Append(by.ToString("x2"));
          }

          // The cell now holds the hash instead of the base64 text, and the bytes are stored under
          // that same key, so identical contents share one entry.
          dr["Data"]								= sb.ToString();
          objects[sb.ToString()]					= file_in_data;
        }
        #endregion
      }
      
      // ON the other hand, we need the data as well :)
      // Create new memory stream in order to convert dataset into the xml string 
      MemoryStream dataset_data		= new MemoryStream();
      dataset_data.Seek(0, System.IO.SeekOrigin.Begin);


      // Writing after the loop means the "data" entry holds hash references, not base64 blobs; a
      // 32-character hex key can never collide with the four-letter "data" key.
      _dataset.WriteXml(dataset_data);

      // Also convert everything as well
      byte[] non_file_data			= new byte[dataset_data.Length];
      dataset_data.Seek(0, System.IO.SeekOrigin.Begin);

      // The buffer is sized from the stream length after writing, so this one Read copies the
      // whole serialized XML.
      dataset_data.Read(non_file_data, 0, non_file_data.Length); 

      dataset_data.Close();
      

      // Both are done
      objects["data"]				= non_file_data;

      // The blobs and the rewritten dataset go to static CellConvertor properties before
      // ConvertFile is called for the same name.
      GALRALIX.DatabaseModel.Convertors.CellConvertor.Objects		= objects;
      GALRALIX.DatabaseModel.Convertors.CellConvertor.DataSet		= _dataset;

      // Reconvert the whole file here
      Common.ConverterManager.ConvertFile(name,backupFile);
    }
    #endregion

    #region Save

    public void Close()
    {
    }

    public void Save(string name)
    {
    }

    /// <summary>
    /// The loop strips every trailing ".backup" from the name without its extension, so
    /// "doc.backup.backup.csz" becomes "doc" and backups are named from the base document.
    /// </summary>
    public string SaveAsObsolete(string name)
    {
      string file_name		= Path.GetFileNameWithoutExtension(name);

      while (file_name.EndsWith(OBSOLETE))
      {
        file_name			= file_name.Substring(0, file_name.Length - OBSOLETE.Length);
      }

      string file_directory	= Path.GetDirectoryName(name);
	
      file_directory	= ((file_directory == null || file_directory == string.Empty) ? "" : file_directory+"\\");

      // Delete any posible backups that will be in function in this point.
      if (File.Exists(file_directory + file_name + ".csz.backup"))
      {
        File.Delete(file_directory + file_name + ".csz.backup");
      }

      if (File.Exists(file_directory + file_name + ".csz.md5.backup"))
      {
        File.Delete(file_directory + file_name + ".csz.md5.backup");
      }

      // File.Copy does not overwrite, which is why old backups are deleted first; a missing source
      // throws, and if the second copy fails, the document backup already exists.
      File.Copy(file_directory + file_name + DOCUMENT, file_directory + file_name + ".csz.backup");
      File.Copy(file_directory + file_name + ".csz"+MD5, file_directory + file_name + ".csz.md5.backup");


      // Only the document backup path is returned; the hash backup sits beside it.
      return (file_directory + file_name + ".csz.backup");
    }

    public bool CheckForObsoleteExistance(string name)
    {
      string file_name		= Path.GetFileNameWithoutExtension(name);
      string file_directory	= Path.GetDirectoryName(name);
	
      file_directory	= ((file_directory == null || file_directory == string.Empty) ? "" : file_directory+"\\");

      // Check for any posible backups.
      bool ret = false;
      // The result is true when either backup exists, so a lone backup still counts; unlike save
      // and restore, this check does not strip ".backup" from the name.
      ret = (File.Exists(file_directory + file_name + ".csz.backup")) ? true : ret;
      ret = (File.Exists(file_directory + file_name + ".csz.md5.backup")) ? true : ret;

      return ret;
    }

    public void Cleanup(string name)
    {
      // Removes the current document and hash files, not their backups.
      DeleteFiles(name);
    }

    public void UnSaveObsolete(string name)
    {
      string file_name		= Path.GetFileNameWithoutExtension(name);

      while (file_name.EndsWith(OBSOLETE))
      {
        file_name			= file_name.Substring(0, file_name.Length - OBSOLETE.Length);
      }

      string file_directory	= Path.GetDirectoryName(name);
	
      file_directory	= ((file_directory == null || file_directory == string.Empty) ? "" : file_directory+"\\");

      // Delete each current file before restoring its backup, and only when that backup is there.
      if (File.Exists(file_directory + file_name + DOCUMENT) && File.Exists(file_directory + file_name + ".csz.backup"))
      {
        // A current file is deleted only when its backup exists, because File.Move throws if the
        // destination already exists.
        File.Delete(file_directory + file_name + DOCUMENT);

      }

      if (File.Exists(file_directory + file_name + ".csz" + MD5) && File.Exists(file_directory + file_name + ".csz.md5.backup"))
      {
        File.Delete(file_directory + file_name + ".csz" + MD5);

      }

      // The document is restored before the hash file; a missing backup makes File.Move throw, and
      // if the second move fails, the document has already been replaced.
      File.Move(file_directory + file_name + ".csz.backup", file_directory + file_name + DOCUMENT);
      File.Move(file_directory + file_name + ".csz.md5.backup", file_directory + file_name + ".csz"+MD5);
    }

    public void Rollback()
    {
    }

    public void SaveAs(string oldName, string newName)
    {
    }
    #endregion
  }
}
