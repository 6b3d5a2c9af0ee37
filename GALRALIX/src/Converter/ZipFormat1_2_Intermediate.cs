/*
 * Recognises and opens a document stored as three sibling files, a .csz zip archive, a .view zip
 * archive and a .md5 file, and passes their contents on for conversion. VersionControl accepts a
 * name only when all three exist and no .vrs file does. Open loads every entry of both archives by
 * name. It parses the "data" entry's XML for Nodes, Columns, Rows and Values and the "view"
 * entry's XML for the other tables, and merges them into one dataset. Both go to CellConvertor
 * before ConverterManager.ConvertFile runs, and the rest copies, restores, detects or deletes the
 * three files and their backups.
 */
using System;
using System.IO;
using System.Collections;
using System.Data;
using ICSharpCode.SharpZipLib.Zip;

namespace GALRALIX.Converter
{
  public class ZipFormat1_2_Intermediate : GALRALIX.DatabaseModel.Disk.IDBFormat
  {
    #region ZIP Format Const
    
    private const string OBSOLETE = ".backup";
    private const string _version = "1.2.0.0 Intermediate";

    private const string DOCUMENT = ".csz";
    private const string VIEW = ".view";
    /// <summary>
    /// The hash file extension follows the base name directly, giving "doc.md5" rather than
    /// "doc.csz.md5".
    /// </summary>
    private const string MD5 = ".md5";

    /// <summary>
    /// Zip entries recorded by name while Open reads the .csz and .view archives; Open clears both
    /// before reading, and Close clears them again.
    /// </summary>
    private Hashtable _data_zipentries		= new Hashtable();
    private Hashtable _view_zipentries		= new Hashtable();
    /// <summary>
    /// A file with this extension beside the document makes VersionControl reject it.
    /// </summary>
    private const string VERSION1_2			= ".vrs";

    #endregion

    private string backupFile = null;

    public ZipFormat1_2_Intermediate()
    {
    }

    #region Obsolete backup and deletion

    /// <summary>
    /// Deletes only those of doc.csz, doc.view and doc.md5 that exist, named from the directory and
    /// the name without its last extension; backups are left alone.
    /// </summary>
    private void DeleteFiles(string name)
    {
      string file_name		= Path.GetFileNameWithoutExtension(name);
      string file_directory	= Path.GetDirectoryName(name);

      file_directory	= ((file_directory == null || file_directory == string.Empty) ? "" : file_directory+"\\");
      
      // Delete the original files in the directory working directory.
      if (File.Exists(file_directory + file_name + DOCUMENT))
      {
        File.Delete(file_directory + file_name + DOCUMENT);

      }

      if (File.Exists(file_directory + file_name + VIEW))
      {
        File.Delete(file_directory + file_name + VIEW);

      }

      if (File.Exists(file_directory + file_name + MD5))
      {
        File.Delete(file_directory + file_name + MD5);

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
      // Open copies this schema three times, so the data file, the view file and the merged result
      // share identical tables, column types and relations.
      DataSet dataSet		= new DataSet();

      #region Creates the tables
      //Nodes
      DataTable Nodes		= new DataTable("Nodes");
      Nodes.Columns.Add("Title");
      Nodes.Columns.Add("ID");
      Nodes.Columns["ID"].DataType			= System.Type.GetType("System.Int32");
      Nodes.Columns["ID"].AutoIncrement		= true;
      // Node IDs start at 1, while the other tables start at 0.
      Nodes.Columns["ID"].AutoIncrementSeed	=1;
      Nodes.PrimaryKey						= new DataColumn[] {Nodes.Columns["ID"]};
      Nodes.Columns.Add("IDNode");
      Nodes.Columns["IDNode"].DataType		= System.Type.GetType("System.Int32");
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

    #region IDBFile Members

    public string GetVersion()
    {
      return "1.2 Intermediate";
    }
    
    public bool VersionControl(string name)
    {
      string file_name		= Path.GetFileNameWithoutExtension(name);
      string file_directory	= Path.GetDirectoryName(name);

      file_directory	= ((file_directory == null || file_directory == string.Empty) ? "" : file_directory+"\\");

      // For "C:\d\doc.csz", the result is true only if C:\d\doc.vrs is absent and doc.csz, doc.md5
      // and doc.view all exist; the extension of the passed name does not matter.
      bool result			= !File.Exists(file_directory+file_name+VERSION1_2);
      result				&= (File.Exists(file_directory+file_name+DOCUMENT) &&
        File.Exists(file_directory+file_name+MD5) &&
        File.Exists(file_directory+file_name+VIEW));
      
      return result;
    }

    public void New(string name)
    {
    }

    public void Open(string name)
    {
      GALRALIX.DatabaseModel.Disk.DBObjects objects = new GALRALIX.DatabaseModel.Disk.DBObjects();

      // First of all, we need the file names and directory :)
      string file_name		= Path.GetFileNameWithoutExtension(name);
      string file_directory	= Path.GetDirectoryName(name);

      file_directory	= ((file_directory == null || file_directory == string.Empty) ? "" : file_directory+"\\");

      FileStream fileStreamIn			= null;
      ZipEntry theEntry				= null;
      DataSet data_model				= EmptyDataSet();
      // Copy clones the schema and the still empty rows, giving independent datasets of the same
      // shape.
      DataSet view_model				= data_model.Copy();
      DataSet file_mode_data			= data_model.Copy();
      ZipInputStream zipIn		= null;
      MemoryStream memoryStream	= null;

      _data_zipentries.Clear();
      _view_zipentries.Clear();

      // Constraints are off while loading, because importing one table at a time could otherwise
      // reject a Values row whose Columns or Rows parent is not yet imported.
      data_model.EnforceConstraints	= false;
      file_mode_data.EnforceConstraints= false;
      view_model.EnforceConstraints	= false;

      fileStreamIn			= new FileStream(file_directory + file_name + DOCUMENT,
                                    FileMode.OpenOrCreate, FileAccess.Read);
      zipIn					= new ZipInputStream(fileStreamIn);

      theEntry				= zipIn.GetNextEntry();

      while (theEntry != null)
      {
        // Every entry is read in full and stored under its name, so a repeated name overwrites the
        // earlier entry.
        _data_zipentries[theEntry.Name]	= theEntry;

        int size						= (int)theEntry.Size;
        byte[] buffer					= new byte[size];

        int offset		= 0;
        // Read may return fewer bytes than requested, so the loop keeps reading until the entry's
        // declared Size is consumed.
        while (size > 0)
        {
          int read		= zipIn.Read(buffer, offset, size);
          offset		+= read;
          size		-= read;
        }

        objects[theEntry.Name]= buffer;

        zipIn.CloseEntry();
        theEntry		= zipIn.GetNextEntry();
      }

      zipIn.Close();
      // The data archive must contain an entry named "data"; its bytes are the XML that fills
      // file_mode_data.
      memoryStream			= new MemoryStream((byte[])objects["data"]);
      memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
      file_mode_data.ReadXml(memoryStream);
      memoryStream.Close();

      // for each table in file_mode_data which is different for the name that has been read from the table, ingore it!
      foreach (DataTable table in file_mode_data.Tables)
      {
        // Only the four core tables come from the data archive; each target table is emptied and
        // refilled with ImportRow, which keeps the stored IDs so relations still line up.
        if ((table.TableName == "Nodes") ||
          (table.TableName == "Columns") ||
          (table.TableName == "Rows") ||
          (table.TableName == "Values") )
        {
          DataTable data_table	= data_model.Tables[table.TableName];

          // DataSet.Tables returns null for an unknown name, so tables that the schema lacks are
          // skipped.
          if (data_table != null)
          {
            data_table.Clear();

            foreach (DataRow drw in table.Rows)
            {
              data_table.ImportRow(drw);
            }
          }
        }
      }


      fileStreamIn			= new FileStream(file_directory + file_name + VIEW,
                                    FileMode.OpenOrCreate, FileAccess.Read);
      zipIn					= new ZipInputStream(fileStreamIn);

      theEntry				= zipIn.GetNextEntry();

      while (theEntry != null)
      {
        _view_zipentries[theEntry.Name]	= theEntry;

        int size						= (int)theEntry.Size;
        byte[] buffer					= new byte[size];

        int offset		= 0;
        while (size > 0)
        {
          int read		= zipIn.Read(buffer, offset, size);
          offset		+= read;
          size		-= read;
        }

        // View entries share one collection with the .csz entries, so a view entry with the same
        // name replaces the data entry's bytes.
        objects[theEntry.Name]= buffer;

        zipIn.CloseEntry();
        theEntry		= zipIn.GetNextEntry();
      }

      zipIn.Close();
      // The view archive must contain an entry named "view".
      memoryStream			= new MemoryStream((byte[])objects["view"]);
      memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
      view_model.ReadXml(memoryStream);
      memoryStream.Close();

      // This do the same, but for the view table, the only difference
      // are this tables are in view_model
      foreach (DataTable table in view_model.Tables)
      {
        // This is the complement of the earlier filter: every table except the four core ones,
        // such as Bookmarks, comes from the view XML, so each schema table has exactly one source.
        if ((table.TableName != "Nodes") &&
          (table.TableName != "Columns") &&
          (table.TableName != "Rows") &&
          (table.TableName != "Values") )
        {
          DataTable data_table	= data_model.Tables[table.TableName];

          if (data_table != null)
          {
            data_table.Clear();

            foreach (DataRow drw in table.Rows)
            {
              data_table.ImportRow(drw);
            }
          }
        }
      }

      // Re-enabling checks every row against keys and relations and throws ConstraintException if,
      // say, a Values row points at a missing Columns ID, which ends Open before conversion.
      data_model.EnforceConstraints	= true;

      // The raw entries and the merged dataset go to static CellConvertor properties before
      // ConvertFile runs for the same name.
      GALRALIX.DatabaseModel.Convertors.CellConvertor.Objects		= objects;
      GALRALIX.DatabaseModel.Convertors.CellConvertor.DataSet		= data_model;

      Common.ConverterManager.ConvertFile(name, backupFile);
    }

    #endregion

    #region Save

    public void Close()
    {
      // Resets the entry maps that Open filled.
      _data_zipentries.Clear();
      _view_zipentries.Clear();
    }

    public void Save(string name)
    {
    }

    public string SaveAsObsolete(string name)
    {
      string file_name		= Path.GetFileNameWithoutExtension(name);

      // Strips each trailing ".backup", so "doc.backup.csz" becomes "doc".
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

      if (File.Exists(file_directory + file_name + ".view.backup"))
      {
        File.Delete(file_directory + file_name + ".view.backup");
      }

      if (File.Exists(file_directory + file_name + ".md5.backup"))
      {
        File.Delete(file_directory + file_name + ".md5.backup");
      }

      // Old backups are deleted first because File.Copy does not overwrite. The copies run in
      // order, so a missing .view source throws after the .csz backup is already made.
      File.Copy(file_directory + file_name + DOCUMENT, file_directory + file_name + ".csz.backup");
      File.Copy(file_directory + file_name + VIEW, file_directory + file_name + ".view.backup");
      File.Copy(file_directory + file_name + MD5, file_directory + file_name + ".md5.backup");


      // Only the document backup path is returned; the .view and .md5 backups sit beside it.
      return (file_directory + file_name + ".csz.backup");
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
        // A current file is deleted only when its backup exists, since File.Move fails on an
        // existing destination.
        File.Delete(file_directory + file_name + DOCUMENT);

      }

      if (File.Exists(file_directory + file_name + VIEW) && File.Exists(file_directory + file_name + ".view.backup"))
      {
        File.Delete(file_directory + file_name + VIEW);

      }

      if (File.Exists(file_directory + file_name + MD5) && File.Exists(file_directory + file_name + ".md5.backup"))
      {
        File.Delete(file_directory + file_name + MD5);

      }

      // Files are restored in the order .csz, .view, .md5; a missing backup makes its Move throw,
      // leaving the earlier files already restored.
      File.Move(file_directory + file_name + ".csz.backup", file_directory + file_name + DOCUMENT);
      File.Move(file_directory + file_name + ".view.backup", file_directory + file_name + VIEW);
      File.Move(file_directory + file_name + ".md5.backup", file_directory + file_name + MD5);
    }

    public bool CheckForObsoleteExistance(string name)
    {
      string file_name		= Path.GetFileNameWithoutExtension(name);

      string file_directory	= Path.GetDirectoryName(name);
	
      file_directory	= ((file_directory == null || file_directory == string.Empty) ? "" : file_directory+"\\");

      // Check for any posible backups.
      bool ret = false;
      // The result is true if any one of the three backups exists; this check does not strip
      // ".backup" from the name.
      ret = (File.Exists(file_directory + file_name + ".csz.backup")) ? true : ret;
      ret = (File.Exists(file_directory + file_name + ".view.backup")) ? true : ret;
      ret = (File.Exists(file_directory + file_name + ".md5.backup")) ? true : ret;

      return ret;
    }

    public void Rollback()
    {
    }
    #endregion

    #region IDBFormat Members

    public void Cleanup(string name)
    {
      // Deletes the live files only, never their backups.
      DeleteFiles(name);
    }

    #endregion

    #region IDBFormat Members


    public void SaveAs(string oldName, string newName)
    {
    }

    #endregion
  }
}
