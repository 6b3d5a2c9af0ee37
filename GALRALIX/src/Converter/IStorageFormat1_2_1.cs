using System;

namespace GALRALIX.Converter{
  
  /// <summary>
  /// Reader for the compound storage format: a single .pda file, with the backup stored beside it
  /// as "name.backup.pda".
  /// </summary>
  public class IStorageFormat1_2_1: GALRALIX.DatabaseModel.Disk.IDBFormat{
    
    const string OBSOLETE = ".backup";
    
    //Текущая версия
    const string _version = "1.2.4.0";
    //Расширения, относящиеся к НАСТОЯЩЕМУ типу БД.
    //Расширение ФАЙЛА
    const string DOCUMENT = ".pda";
    
    //В случае открытия старого ФАЙЛа здесь будет хранится его имя
    private string backupFile = null;
    
    public IStorageFormat1_2_1(){
    }
    
    private void DeleteFiles(string name){
    }
    
    #region IDBFormat Members
    public string GetVersion(){
      return "1.2.4";
    }
    
    public bool VersionControl(string name){
      bool _result = false;
      
      //ОПРЕДЕЛЕНИЕ расширения файла
    	string ext = System.IO.Path.GetExtension(name);
      
       // Only a .pda extension, in any case, is opened; any failure while opening the storage
       // counts as not this format.
       if(DOCUMENT == ext.ToLower()){
        GALRALIX.DatabaseModel.Storage.IWrapper wrapper = GALRALIX.DatabaseModel.Storage.Factory.Instance.CreateWrapper();
        try{
          wrapper.OpenStorage(name);
          wrapper.EnumIStorageObject();
          bool innerResult = false;
          foreach(GALRALIX.DatabaseModel.Storage.IFileObject ifo in wrapper.FileObjectsCollection){
            // Only a storage holding a "MainData" object counts as this format.
            if(ifo.FileName == "MainData"){
              innerResult = true;
              break;
            }
          }
          _result = innerResult;
        }
        catch(GALRALIX.DatabaseModel.Storage.Exception){
          _result = false;
        }
        catch(System.Exception){
          _result = false;
        }
        finally{
          // Closes the storage on every path, including after a failed open.
          wrapper.CloseStorage();
        }
      }
      
      return _result;
    }
    
    public void New(string name){}
    
    public void Open(string name){
      System.Diagnostics.Trace.WriteLine("Open", this.ToString());
      // Only after SaveAsObsolete has run on this instance is a backup name passed; otherwise
      // backupFile is null.
      GALRALIX.Converter.Common.ConverterManager.ConvertFile(name, backupFile);
    }

    public void Close(){}
    
    public void Save(string name){
    }
    
    /// <summary>
    /// Сохранение объекта данных
    /// 
    /// Сохранение должен вызывать только интерфейс
    /// 
    /// По факту используется при сохранении файла в старом формате
    /// </summary>
    /// <param name="fileName"></param>
    public string SaveAsObsolete(string fileName){
      //Определяем
       string directoryName = System.IO.Path.GetDirectoryName(fileName);
       string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(fileName);
       string extension = System.IO.Path.GetExtension(fileName);
       // The suffix goes before the extension: "C:\d\doc.pda" gives "C:\d\doc.backup.pda". A bare
       // name with no directory yields a leading backslash.
       backupFile = directoryName + @"\" + fileNameWithoutExtension + OBSOLETE + extension;
      
      if(System.IO.File.Exists(backupFile)){
        System.IO.File.Delete(backupFile);
      }
      
      try{
        System.IO.File.Copy(fileName, backupFile);
      }
      catch(System.Exception copyException){
        // Copy failures are rethrown as the storage exception type; only the message is kept.
        throw new GALRALIX.DatabaseModel.Storage.Exception(copyException.Message);
      }
      return backupFile;
    }
    
    public void UnSaveObsolete(string fileName){
      //ОТМЕНА
      //ОПРЕДЕЛЕНИЕ имени файлов для удаления
      //Имя вносит сам пользователь, но само приложение требует от
      //него расширения
      //Поэтому используя путь, полученный в атрибуте name мы можем
      //создать полный путь
      
      
      string directoryName = System.IO.Path.GetDirectoryName(fileName);
      string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(fileName);
      string extension = System.IO.Path.GetExtension(fileName);
      // Must build the same name as SaveAsObsolete so that the restore finds the backup.
      string backupFileName = directoryName + @"\" + fileNameWithoutExtension + OBSOLETE + extension;
      
      try{
        if(System.IO.File.Exists(fileName)){
          // The current file is overwritten from the backup, so a missing backup leaves it untouched.
          System.IO.File.Copy(backupFileName, fileName, true);
          System.IO.File.Delete(backupFileName);
        }
        else{
          System.IO.File.Move(backupFileName, fileName);
        }
      }
      catch(System.Exception copyException){
        throw new GALRALIX.DatabaseModel.Storage.Exception(copyException.Message);
      }
    }

    public void Cleanup(string name){
      // DeleteFiles is empty, so Cleanup removes nothing for this format.
      DeleteFiles(name);
    }

    public void Rollback(){}

    public void SaveAs(string oldName, string newName){}
    #endregion
  }
}
