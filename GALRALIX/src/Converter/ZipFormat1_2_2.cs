using System;

namespace GALRALIX.Converter{
  
  /// <summary>
  /// Reader for the older zipped format: a document is four sibling files sharing one base name
  /// (data .csz, view .viw, hash .csz.md5, version .vrs). Only opening, backup and cleanup are
  /// implemented; New, Save, SaveAs and Rollback do nothing.
  /// </summary>
  public class ZipFormat1_2_2: GALRALIX.DatabaseModel.Disk.IDBFormat{
    
    /// <summary>
    /// Suffix appended after the full extension, so "doc.csz" is backed up as "doc.csz.backup"; the
    /// other format inserts it before the extension instead.
    /// </summary>
    const string OBSOLETE = ".backup";
    
    #region Контроль версии БД
    
    //Текущая версия. Её MD5 хэш записывается в файл контроля версии
    //.vrs
    //При проверке ВБ, находящейся в одной папке с документом,
    //рассчитывается MD5 хэш версии и сравнивается со значением в файле
    //контроля версии
    const string _version = "1.2.2.0";
    
    //Расширения, относящиеся к ФЕЙКОВОМУ типу БД.
    //Расширение документа
    const string DOCUMENT = ".csz";
    //Расширение вида документа
    const string VIEW = ".viw";
    //Расширение Hash для документа и вида
    const string MD5 = ".md5";
    //Расширение контроля версии
    const string VERSION = ".vrs";
    
    #endregion
    
    
    //Буфер, являющийся размером с содержимое ОФ документа или вида. Устанавливается
    //после GZIPника. Здесь хранится результат декомпрессии
    byte[] dec_data;
    
    //Словарь, хранений архивную информацию по конкретным файлам
    //В данном формате он не играет большой роли, нужен только для
    //проверки на успешность поиска файла. Лишних компонентов не содержит.
    private System.Collections.Hashtable _data_zipentries = new System.Collections.Hashtable();
    /// <summary>
    /// Both tables are keyed by entry name, so a repeated name in one archive keeps only the last
    /// entry. They are cleared at the start of Open and in Close.
    /// </summary>
    private System.Collections.Hashtable _view_zipentries = new System.Collections.Hashtable();
    
    //В случае открытия старого ФАЙЛа здесь будет хранится его имя
    private string backupFile = null;
    
    public ZipFormat1_2_2(){
    }
    
    /// <summary>
    /// Removes all four sibling files of the document named by name; any of them may be absent. The
    /// extension of name is ignored, so "C:\d\doc.viw" deletes "C:\d\doc.csz", "C:\d\doc.viw",
    /// "C:\d\doc.csz.md5" and "C:\d\doc.vrs".
    /// </summary>
    private void DeleteFiles(string name){
      //ОПРЕДЕЛЕНИЕ имени файлов для удаления
      //Имя вносит сам пользователь, но само приложение требует от
      //него расширения
      //Поэтому используя путь, полученный в атрибуте name мы можем
      //создать полный путь
      string n = System.IO.Path.GetFileNameWithoutExtension(name);
      string dp = System.IO.Path.GetDirectoryName(name);
      // An empty or null directory means a bare file name, so paths stay relative to the current
      // directory instead of starting with a stray backslash.
      dp = dp == null || dp == String.Empty ? "": dp + @"\";
      
      //ДАННЫЕ
      if(System.IO.File.Exists(dp + n + DOCUMENT)){
        System.IO.File.Delete(dp + n + DOCUMENT);
      }
      //ОФ
      if(System.IO.File.Exists(dp + n + VIEW)){
        System.IO.File.Delete(dp + n + VIEW);
      }
      //ДОКУМЕНТ HASH
      if(System.IO.File.Exists(dp + n + ".csz" + MD5)){
        System.IO.File.Delete(dp + n + ".csz" + MD5);
      }
      //ВЕРСИЯ
      if(System.IO.File.Exists(dp + n + VERSION)){
        System.IO.File.Delete(dp + n + VERSION);
      }
    }
    
    /// <summary>
    /// Builds the schema the old data is imported into. Because EnforceConstraints is switched on
    /// again after the import, imported rows must satisfy these keys and relations or Open throws.
    /// </summary>
    private System.Data.DataSet EmptyDataSet(){
      System.Data.DataSet ds = new System.Data.DataSet();
      System.Data.DataTable nodes = new System.Data.DataTable("Nodes");
      nodes.Columns.Add("Title");
      nodes.Columns.Add("ID");
      nodes.Columns["ID"].DataType = System.Type.GetType("System.Int32");
      nodes.Columns["ID"].AutoIncrement = true;
      // Node IDs start at 1 while every other table starts at 0, and IDNode defaults to 0, so 0
      // cannot match a real node as a parent.
      nodes.Columns["ID"].AutoIncrementSeed = 1L;
      nodes.PrimaryKey = new System.Data.DataColumn[] { nodes.Columns["ID"] };
      nodes.Columns.Add("IDNode");
      nodes.Columns["IDNode"].DataType = System.Type.GetType("System.Int32");
      nodes.Columns["IDNode"].DefaultValue = 0;
      nodes.Columns.Add("Type");
      nodes.Columns["Type"].DataType = System.Type.GetType("System.Int32");
      nodes.Columns["Type"].DefaultValue = 0;
      ds.Tables.Add(nodes);

      System.Data.DataTable columns = new System.Data.DataTable("Columns");
      columns.Columns.Add("ID");
      columns.Columns["ID"].DataType = System.Type.GetType("System.Int32");
      columns.Columns["ID"].AutoIncrement = true;
      columns.Columns["ID"].AutoIncrementSeed = 0;
      columns.PrimaryKey = new System.Data.DataColumn[] { columns.Columns["ID"] };
      columns.Columns.Add("IDNode");
      columns.Columns["IDNode"].DataType = System.Type.GetType("System.Int32");
      columns.Columns.Add("Title");
      ds.Tables.Add(columns);

      System.Data.DataRelation NodesColumns = new System.Data.DataRelation("NodesColumns", nodes.Columns["ID"], columns.Columns["IDNode"]);
      ds.Relations.Add(NodesColumns);

      System.Data.DataTable rows = new System.Data.DataTable("Rows");
      rows.Columns.Add("ID");
      rows.Columns["ID"].DataType = System.Type.GetType("System.Int32");
      rows.Columns["ID"].AutoIncrement = true;
      rows.Columns["ID"].AutoIncrementSeed = 0;
      rows.PrimaryKey = new System.Data.DataColumn[] { rows.Columns["ID"] };
      rows.Columns.Add("IDNode");
      rows.Columns["IDNode"].DataType = System.Type.GetType("System.Int32");
      ds.Tables.Add(rows);

      System.Data.DataRelation NodesRows = new System.Data.DataRelation("NodesRows", nodes.Columns["ID"], rows.Columns["IDNode"]);
      ds.Relations.Add(NodesRows);

      System.Data.DataTable values = new System.Data.DataTable("Values");
      values.Columns.Add("ID");
      values.Columns["ID"].DataType = System.Type.GetType("System.Int32");
      values.Columns["ID"].AutoIncrement = true;
      values.Columns["ID"].AutoIncrementSeed = 0;
      values.PrimaryKey = new System.Data.DataColumn[] { values.Columns["ID"] };
      values.Columns.Add("IDColumn");
      values.Columns["IDColumn"].DataType = System.Type.GetType("System.Int32");
      values.Columns.Add("IDRow");
      values.Columns["IDRow"].DataType = System.Type.GetType("System.Int32");
      values.Columns.Add("Data");
      values.Columns.Add("Type");
      // Stores the enum value itself as the default; the column type stays the default string
      // type, so the value is not converted to a number.
      values.Columns["Type"].DefaultValue = GALRALIX.DatabaseModel.DataType.Integer;
      ds.Tables.Add(values);

      System.Data.DataRelation ColumnsValues = new System.Data.DataRelation("ColumnsValues", columns.Columns["ID"], values.Columns["IDColumn"]);
      System.Data.DataRelation RowsValues = new System.Data.DataRelation("RowsValues", rows.Columns["ID"], values.Columns["IDRow"]);
      ds.Relations.Add(ColumnsValues);
      ds.Relations.Add(RowsValues);
      
      System.Data.DataTable bookmarks = new System.Data.DataTable("Bookmarks");
      bookmarks.Columns.Add("ID");
      bookmarks.Columns["ID"].DataType = System.Type.GetType("System.Int32");
      bookmarks.Columns["ID"].AutoIncrement = true;
      bookmarks.Columns["ID"].AutoIncrementSeed = 0;
      bookmarks.PrimaryKey = new System.Data.DataColumn[] { bookmarks.Columns["ID"] };
      bookmarks.Columns.Add("IDNode");
      bookmarks.Columns["IDNode"].DataType = System.Type.GetType("System.Int32");
      bookmarks.Columns.Add("Title");
      bookmarks.Columns.Add("IDValue");
      bookmarks.Columns["IDValue"].DataType = System.Type.GetType("System.Int32");
      bookmarks.Columns.Add("Anchor");
      bookmarks.Columns.Add("Data");
      ds.Tables.Add(bookmarks);

      System.Data.DataRelation NodesBookmarks = new System.Data.DataRelation("NodesBookmarks", nodes.Columns["ID"], bookmarks.Columns["IDNode"]);
      ds.Relations.Add(NodesBookmarks);
      System.Data.DataRelation ValuesBookmarks = new System.Data.DataRelation("ValuesBookmarks", values.Columns["ID"], bookmarks.Columns["IDValue"]);
      ds.Relations.Add(ValuesBookmarks);
      
      return ds;
    }
    
    #region IDBFormat Members
    public string GetVersion(){
      return "1.2.2";
    }
    
    /// <summary>
    /// Returns true only when a .vrs file sits next to the document and holds the MD5 hex of
    /// _version. A missing file returns false; a present but unreadable file throws.
    /// </summary>
    public bool VersionControl(string name){
      //ОПРЕДЕЛЕНИЕ имени ФВК
      //Имя вносит сам пользователь, но само приложение требует от
      //него расширения
      //Поэтому используя путь, полученный в атрибуте name мы можем
      //создать полный путь
      string n = System.IO.Path.GetFileNameWithoutExtension(name);
      string dp = System.IO.Path.GetDirectoryName(name);
      dp = dp == null || dp == String.Empty ? "": dp + @"\";
      
      //Проверка на существование файла контроля версии
      //Следовательно в указанной папке нет ВБ
      if(!System.IO.File.Exists(dp + n + VERSION)){
        return false;
      }
      
      System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
      Char[] cData = _version.ToCharArray();
      byte[] cByte = new byte[cData.Length];
      
      for(int i = 0; i < cData.Length; i++){
        cByte[i] = (byte)cData[i];
      }
      cByte = md5.ComputeHash(cByte);
      System.Text.StringBuilder sb = new System.Text.StringBuilder("");
      
      foreach(byte b in cByte){
        // "x2" gives lowercase hex, so the stored hash must be lowercase to match.
        sb.Append(b.ToString("x2"));
      }
      System.IO.FileInfo fileInfo = new System.IO.FileInfo(dp + n + VERSION);
      System.IO.FileStream readingStream = new System.IO.FileStream(dp + n + VERSION, System.IO.FileMode.Open, System.IO.FileAccess.Read);
      readingStream.Seek(0, System.IO.SeekOrigin.Begin);
      System.IO.BinaryReader binReader = new System.IO.BinaryReader(readingStream);
      // ReadChars takes a char count while the file length is in bytes; for ASCII content they are
      // equal.
      cData = binReader.ReadChars((int)fileInfo.Length);
      binReader.Close();
      
      //Если мы убрали, то остаётся лишний \n
      System.Text.StringBuilder sb1 = new System.Text.StringBuilder("");
      // Drops the last two characters, taken to be the line ending. A file shorter than two chars
      // yields an empty string.
      for(int i = 0; i < cData.Length - 2; i++){
        sb1.Append(cData[i]);
      }
      
      // StringBuilder.Equals(StringBuilder) compares content, capacity and max capacity, not just
      // text, so equal text can still compare unequal.
      return sb.Equals(sb1);
    }
    
    public void New(string name){}
    
    /// <summary>
    /// Почти кошмар. Что следует делать при таком открытии?
    /// 1. Определить пути к файлам документа, вида, контроля версии и
    /// контроля версии по md5 хэшу
    /// 2. Распаковать архив
    /// 3. Прочитать в DataSet
    /// 
    /// Примечание. md5 хэш мы никак не проверяем, т.к. это было сделано ранее в VersionControl
    /// </summary>
    /// <param name="name"></param>
    public void Open(string name){
      //Объект, для удобной передачи в GZIPник
      GALRALIX.DatabaseModel.Disk.DBObjects dbo = new GALRALIX.DatabaseModel.Disk.DBObjects();
      
      //ОПРЕДЕЛЕНИЕ имени документа
      //Мы будем использовать только его
      string n = System.IO.Path.GetFileNameWithoutExtension(name);
      string dp = System.IO.Path.GetDirectoryName(name);
      dp = dp == null || dp == String.Empty ? "": dp + @"\";
      
      System.IO.FileStream fs = null;
      ICSharpCode.SharpZipLib.Zip.ZipEntry zipEntry = null;
      System.Data.DataSet ds = EmptyDataSet();
      // The copies share the schema, so ReadXml fills known tables instead of inferring new ones,
      // and each source imports only into matching tables.
      System.Data.DataSet ds_2 = ds.Copy();
      System.Data.DataSet ds_3 = ds.Copy();
      
      //Объекты помощники, для распаковки ФАЙЛОВ
      ICSharpCode.SharpZipLib.Zip.ZipInputStream s = null;
      System.IO.MemoryStream ms = null;
      
      _data_zipentries.Clear();
      _view_zipentries.Clear();
      // Off while importing so rows can arrive in any order without tripping the relations; turned
      // back on only for ds after both imports.
      ds.EnforceConstraints = false;
      ds_3.EnforceConstraints = false;
      ds_2.EnforceConstraints = false;
      
      //1. Открываем документ
      fs = new System.IO.FileStream(dp + n + DOCUMENT, System.IO.FileMode.Open, System.IO.FileAccess.Read);
      s = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(fs);
      
      //2. Создаем список файлов ОФ документа
      zipEntry = s.GetNextEntry();
      while(zipEntry != null){
        _data_zipentries[zipEntry.Name] = zipEntry;
        //Распаковываем
        long entrySize = zipEntry.Size;
        // Size is -1 when the local header does not store it, and a buffer cannot exceed
        // int.MaxValue, so both cases are rejected before allocating.
        if(entrySize < 0 || entrySize > int.MaxValue){
          s.Close();
          throw new System.IO.InvalidDataException("Invalid entry size: " + zipEntry.Name);
        }
        int size = (int)entrySize;
        Byte[] buffer = new Byte[size];
        int offset = 0;
        while(size != 0){
          int read = s.Read(buffer, offset, size);
          if(read <= 0){
            s.Close();
            throw new System.IO.EndOfStreamException("Unexpected end of entry: " + zipEntry.Name);
          }
          
          if(GALRALIX.DatabaseModel.Common.Model.ConvertFromService != null){
            // A set ConvertFromService takes priority over the default service for decryption.
            GALRALIX.DatabaseModel.Disk.Cryptor.SetService(GALRALIX.DatabaseModel.Common.Model.ConvertFromService);
          }
          else{
            GALRALIX.DatabaseModel.Disk.Cryptor.SetService(GALRALIX.DatabaseModel.Common.Service);
          }
          // Decrypts the whole buffer after each read, so with a short read the result is
          // overwritten by the next pass and only the final pass sees the full entry.
          GALRALIX.DatabaseModel.Disk.Cryptor.DecryptData(buffer, out dec_data);
          offset += read;
          size -= read;
        }
        // Decrypted bytes are keyed by entry name; the code below expects entries named "data" and
        // "view", and a missing one throws.
        dbo[zipEntry.Name] = dec_data;
        s.CloseEntry();
        zipEntry = s.GetNextEntry();
      }
      s.Close();
      
      //3. Читаем данные из содержимого
      ms = new System.IO.MemoryStream(dbo["data"]);
      ms.Seek(0L, System.IO.SeekOrigin.Begin);
      ds_2.ReadXml(ms);
      ms.Close();
      //Копируем
      foreach(System.Data.DataTable dt in ds_2.Tables){
        // From the data archive only the four core tables are taken; everything else comes from
        // the view archive below.
        if(dt.TableName == "Nodes" || dt.TableName == "Columns" || dt.TableName == "Rows" || dt.TableName == "Values"){
          System.Data.DataTable dt1 = ds.Tables[dt.TableName];
          if(dt1 != null){
            // Clear comes before the import, so the target holds exactly the rows of this source.
            dt1.Clear();
            foreach(System.Data.DataRow row in dt.Rows){
              dt1.ImportRow(row);
            }
          }
        }
      }
      
      
      //Проделываем тоже самое с видом
      //1. Открываем документ
      fs = new System.IO.FileStream(dp + n + VIEW, System.IO.FileMode.Open, System.IO.FileAccess.Read);
      s = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(fs);
      
      //2. Создаем список файлов ОФ вида
      zipEntry = s.GetNextEntry();
      while(zipEntry != null){
        _view_zipentries[zipEntry.Name] = zipEntry;
        //Распаковываем
        long entrySize = zipEntry.Size;
        if(entrySize < 0 || entrySize > int.MaxValue){
          s.Close();
          throw new System.IO.InvalidDataException("Invalid entry size: " + zipEntry.Name);
        }
        int size = (int)entrySize;
        Byte[] buffer = new Byte[size];
        int offset = 0;
        while(size != 0){
          int read = s.Read(buffer, offset, size);
          if(read <= 0){
            s.Close();
            throw new System.IO.EndOfStreamException("Unexpected end of entry: " + zipEntry.Name);
          }
          
          if(GALRALIX.DatabaseModel.Common.Model.ConvertFromService != null){
            GALRALIX.DatabaseModel.Disk.Cryptor.SetService(GALRALIX.DatabaseModel.Common.Model.ConvertFromService);
          }
          else{
            GALRALIX.DatabaseModel.Disk.Cryptor.SetService(GALRALIX.DatabaseModel.Common.Service);
          }
          GALRALIX.DatabaseModel.Disk.Cryptor.DecryptData(buffer, out dec_data);
          offset += read;
          size -= read;
        }
        dbo[zipEntry.Name] = dec_data;
        s.CloseEntry();
        zipEntry = s.GetNextEntry();
      }
      s.Close();
      
      //3. Читаем данные из содержимого
      ms = new System.IO.MemoryStream(dbo["view"]);
      ms.Seek(0L, System.IO.SeekOrigin.Begin);
      ds_3.ReadXml(ms);
      ms.Close();
      //Копируем
      foreach(System.Data.DataTable dt in ds_3.Tables){
        // The opposite filter to the data step, so a table is never filled from both archives.
        if(dt.TableName != "Nodes" && dt.TableName != "Columns" && dt.TableName != "Rows" && dt.TableName != "Values"){
          System.Data.DataTable dt1 = ds.Tables[dt.TableName];
          if(dt1 != null){
            dt1.Clear();
            foreach(System.Data.DataRow row in dt.Rows){
              dt1.ImportRow(row);
            }
          }
        }
      }
      
      //Включаем проверку целостности
      ds.EnforceConstraints = true;
      
      //Конвертирование
      GALRALIX.DatabaseModel.Convertors.CellConvertor.Objects = dbo;
      // Both must be set before ConvertFile, which reads them through these static properties.
      GALRALIX.DatabaseModel.Convertors.CellConvertor.DataSet = ds;
      
      //Передаём файл конвертеру
      GALRALIX.Converter.Common.ConverterManager.ConvertFile(name, backupFile);
    }
    
    public void Close(){
      _data_zipentries.Clear();
      _view_zipentries.Clear();
    }
    
    public void Save(string name){
    }
    
    /// <summary>
    /// Сохранение объекта данных
    /// 
    /// Сохранение должен вызывать только интерфейс, при этом мы должны сохранить
    /// копию файлов, которые будут заменены (т.е. старые файлы)
    /// </summary>
    /// <param name="name"></param>
    public string SaveAsObsolete(string name){
      //ОПРЕДЕЛЕНИЕ имени файлов для удаления
      //Имя вносит сам пользователь, но само приложение требует от
      //него расширения
      //Поэтому используя путь, полученный в атрибуте name мы можем
      //создать полный путь
      string n = System.IO.Path.GetFileNameWithoutExtension(name);
      
      // Strips any number of ".backup" suffixes, so passing a backup name still targets the
      // original files.
      while(n.EndsWith(OBSOLETE)){
      	n = n.Substring(0, n.Length - OBSOLETE.Length);
      }
      string dp = System.IO.Path.GetDirectoryName(name);
      dp = dp == null || dp == String.Empty ? "": dp + @"\";
      
      //ДАННЫЕ
      if(System.IO.File.Exists(dp + n + DOCUMENT + OBSOLETE)){
        System.IO.File.Delete(dp + n + DOCUMENT + OBSOLETE);
      }
      //ОФ
      if(System.IO.File.Exists(dp + n + VIEW + OBSOLETE)){
        System.IO.File.Delete(dp + n + VIEW + OBSOLETE);
      }
      //ДОКУМЕНТ HASH
      if(System.IO.File.Exists(dp + n + ".csz" + MD5 + OBSOLETE)){
        System.IO.File.Delete(dp + n + ".csz" + MD5 + OBSOLETE);
      }
      //ВЕРСИЯ
      if(System.IO.File.Exists(dp + n + VERSION + OBSOLETE)){
        System.IO.File.Delete(dp + n + VERSION + OBSOLETE);
      }
      
      System.IO.File.Copy(dp + n + DOCUMENT, dp + n + DOCUMENT + OBSOLETE);
      System.IO.File.Copy(dp + n + VIEW, dp + n + VIEW + OBSOLETE);
      System.IO.File.Copy(dp + n + ".csz" + MD5, dp + n + ".csz" + MD5 + OBSOLETE);
      System.IO.File.Copy(dp + n + VERSION, dp + n + VERSION + OBSOLETE);
      
      return dp + n + DOCUMENT + OBSOLETE;
    }
    
    /// <summary>
    /// Restores the originals from the four ".backup" copies, deleting the current files first. If
    /// a backup is missing, Move throws after the originals are already gone.
    /// </summary>
    public void UnSaveObsolete(string fileName){
      //ОТМЕНА
      //ОПРЕДЕЛЕНИЕ имени файлов для удаления
      //Имя вносит сам пользователь, но само приложение требует от
      //него расширения
      //Поэтому используя путь, полученный в атрибуте name мы можем
      //создать полный путь
      string n = System.IO.Path.GetFileNameWithoutExtension(fileName);
      while(n.EndsWith(OBSOLETE)){
      	n = n.Substring(0, n.Length - OBSOLETE.Length);
      }
      string dp = System.IO.Path.GetDirectoryName(fileName);
      dp = dp == null || dp == String.Empty ? "": dp + @"\";
      
      //ДАННЫЕ
      if(System.IO.File.Exists(dp + n + DOCUMENT) && System.IO.File.Exists(dp + n + DOCUMENT + OBSOLETE)){
        System.IO.File.Delete(dp + n + DOCUMENT);
      }
      //ОФ
      if(System.IO.File.Exists(dp + n + VIEW) && System.IO.File.Exists(dp + n + VIEW + OBSOLETE)){
        System.IO.File.Delete(dp + n + VIEW);
      }
      //ДОКУМЕНТ HASH
      if(System.IO.File.Exists(dp + n + ".csz" + MD5) && System.IO.File.Exists(dp + n + ".csz" + MD5 + OBSOLETE)){
        System.IO.File.Delete(dp + n + ".csz" + MD5);
      }
      //ВЕРСИЯ
      if(System.IO.File.Exists(dp + n + VERSION) && System.IO.File.Exists(dp + n + VERSION + OBSOLETE)){
        System.IO.File.Delete(dp + n + VERSION);
      }
      
      System.IO.File.Move(dp + n + DOCUMENT + OBSOLETE, dp + n + DOCUMENT);
      System.IO.File.Move(dp + n + VIEW + OBSOLETE, dp + n + VIEW);
      System.IO.File.Move(dp + n + ".csz" + MD5 + OBSOLETE, dp + n + ".csz" + MD5);
      System.IO.File.Move(dp + n + VERSION + OBSOLETE, dp + n + VERSION);
    }
    
    /// <summary>
    /// True if any one of the four backups exists, not only when all do.
    /// </summary>
    public bool CheckForObsoleteExistance(string name){
      //ОПРЕДЕЛЕНИЕ имени файлов для удаления
      //Имя вносит сам пользователь, но само приложение требует от
      //него расширения
      //Поэтому используя путь, полученный в атрибуте name мы можем
      //создать полный путь
      string n = System.IO.Path.GetFileNameWithoutExtension(name);
      string dp = System.IO.Path.GetDirectoryName(name);
      dp = dp == null || dp == String.Empty ? "": dp + @"\";
      
      bool value = false;
      
      //ДАННЫЕ
      value = System.IO.File.Exists(dp + n + DOCUMENT + OBSOLETE) ? true : value;
      //ОФ
      value = System.IO.File.Exists(dp + n + VIEW + OBSOLETE) ? true : value;
      //ДОКУМЕНТ HASH
      value = System.IO.File.Exists(dp + n + ".csz" + MD5 + OBSOLETE) ? true : value;
      //ВЕРСИЯ
      value = System.IO.File.Exists(dp + n + VERSION + OBSOLETE) ? true : value;
      
      return value;
    }
    
    public void Rollback(){
    }
    
    public void Cleanup(string name){
      DeleteFiles(name);
    }
    
    public void SaveAs(string oldName, string newName){
    }
    #endregion
  }
}
