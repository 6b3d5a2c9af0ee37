/*
 * Builds report exports from the loaded data tree and manages the database's open, save, close and
 * change-tracking lifecycle over a pluggable disk format. For a report, a detached copy of the
 * tree is built (all live nodes or only checked ones), and temporary bookmark, case-info and
 * attachment nodes are hung on it. Binary values, RTF text and attachments are then written as
 * separate files, and the copy is serialized to XML and run through an XSL stylesheet. Lifecycle
 * methods delegate storage work to the format object and raise events in a fixed order around each
 * step. Most of those event raisers also set or clear IsDirty.
 */
using DataType = GALRALIX.DatabaseModel.DataType;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Xsl;
using System.IO.Compression;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.DatabaseModel.Collections;

namespace GALRALIX.DatabaseModel
{
	/// <summary>
	/// Holds the format object, the current database name, a dirty flag gated by DetectChanges, and
	/// the mutex used while a report is written.
	/// </summary>
	[Serializable]
	public class Model
	{
		/// <summary>
		/// Set and read only through ViewStorage; nothing in this class reads it otherwise.
		/// </summary>
		private Storage.IWrapper viewStorage_=null;
		/// <summary>
		/// Plain accessor over convertFromService, which starts as ServiceEnumDM.Undefined.
		/// </summary>
		public ServiceEnumDM ConvertFromService
		{   get
		{
			return convertFromService;
		}  set
		   {
			   convertFromService=value;
		   }
		}
		

		public Storage.IWrapper ViewStorage
		{ 
			get
			{   return viewStorage_;   } 
			set
			{   viewStorage_=value;   } 
		}
		/// <summary>
		/// Backing field for IsDirty; changed only through the IsDirty setter so that DetectChanges
		/// can gate it.
		/// </summary>
		private bool hasChangedSinceLastSave=false;
		/// <summary>
		/// Shared by SaveValue and SaveAttachment, which overwrite it with the last output path
		/// they build; Close and a failed save reset it to null.
		/// </summary>
		private string fileName=null;
		/// <summary>
		/// Null until ReportTo creates a new mutex; each report replaces it, so ReportMutex returns
		/// the one from the latest report.
		/// </summary>
		private Mutex threadmutex=null;

		private bool detectChanges_=true;
		public bool DetectChanges
		{
			get
			{
				return detectChanges_;
			}
			set
			{
				detectChanges_=value;
			}
		}
		public Mutex ReportMutex{get{return threadmutex;}}
		public bool IsDirty
		{
			get
			{
				return hasChangedSinceLastSave;
			}
			// When DetectChanges is false every assignment is dropped, including resets to false,
			// so save, open and close events cannot clear the flag while detection is off.
			set
			{
				if (DetectChanges==true)
					hasChangedSinceLastSave=value;
			}
		}

		private Disk.IDBFormat format_=null;
		/// <summary>
		/// Yields null when the format passed to the constructor does not implement ICurrentFormat.
		/// </summary>
		public Disk.ICurrentFormat Format
		{   get
		{   return format_ as Disk.ICurrentFormat;   } }

		private string name_;
		public string Database
		{   get
		{   return name_;   }   set
									{   name_=value;   }     }
		public string FileName
		{   get
		{   return fileName;   }   set
			{   fileName=value;   }     }
		private ServiceEnumDM convertFromService=ServiceEnumDM.Undefined;
		/// <summary>
		/// Every storage operation (Open, Save, SaveAs, New, Close, Rollback, version checks) goes
		/// through this format, so it must not be null.
		/// </summary>
		public Model(Disk.IDBFormat format)
		{
			format_=format;
		}


		#region Report
		/// <summary>
		/// Maps the service to the file extension that SaveAs forces on a target name, e.g. Sim
		/// gives ".cse" and Cell, Cell_View and CI all give ".csz".
		/// </summary>
		public static string ServiceToExt(ServiceEnumDM service)
		{
			string ext="";
			switch(service)
			{
				case ServiceEnumDM.Cell:
				case ServiceEnumDM.Cell_View:
				case ServiceEnumDM.CI:
					ext=".csz";
					break;
				case ServiceEnumDM.Sim:
					ext=".cse";
					break;
				case ServiceEnumDM.Pda:
					ext=".pda";
					break;
				case ServiceEnumDM.Device:
					ext=".pds";
					break;
				// Any other service trips the assertion and yields an empty extension.
				default:
					Trace.Assert(false);
					break;
			}
			return ext;
		}
		/// <summary>
		/// Walks the report copy depth first, writing the files behind each node's data; a deleted
		/// node is skipped together with its whole subtree.
		/// </summary>
		private void SaveBinaryRecurrent(Node parentNode)
		{
			if (parentNode.Deleted) return;
			// The mutex is held only while this node's own data is written and is released before
			// the children are visited.
			threadmutex.WaitOne();
			if (parentNode.DataEntity!=null)
				if (parentNode.DataEntity is Value)
				{
					SaveValue((Value)parentNode.DataEntity);
				}
				else 
					if (parentNode.DataEntity is GridValue)
				{
					GridValue gValue=(GridValue)parentNode.DataEntity;
					// Grid cells are written row by row, and within a row in column order, so
					// unique-name suffixes are handed out in that order.
					foreach (Row row in gValue.Rows)
					{
						foreach (Column column in gValue.Columns)
						{
							SaveValue(gValue.GetValue(column,row));
						}
					}
				}
				else if (parentNode.DataEntity is AttachmentContainer)
				{
					AttachmentContainer container = parentNode.DataEntity as AttachmentContainer;
					foreach (Attachment attachment in container.Attachments)
					{
						SaveAttachment(attachment);
					}
				}
			threadmutex.ReleaseMutex();
			foreach (Node nextNode in parentNode.Nodes)
			{
				SaveBinaryRecurrent(nextNode);
			}

		}
		/// <summary>
		/// Writes the node with XmlSerializer, then reloads the file to add a ProductName attribute
		/// and saves over it, so the file is written twice.
		/// </summary>
		private void CreateXMLFile(string applicationName, Node node, string fileName)
		{
			FileStream writer=File.Create(fileName);
			//Serialize
			
			XmlSerializer xSer=new XmlSerializer(typeof(Node));
			xSer.Serialize(writer,node);
			writer.Close();
			XmlDocument doc=new XmlDocument();
			doc.Load(fileName);
			XmlNodeList nodeList=doc.GetElementsByTagName("Node");
			XmlAttribute xAttr=doc.CreateAttribute("ProductName");
			xAttr.Value=applicationName;
			// The first element named Node in document order is the serialized root, so the
			// product name lands on the top element.
			nodeList[0].Attributes.Append(xAttr);
			doc.Save(fileName);
		}
		/// <summary>
		/// Uses XslTransform with no resolver; the html file is created by the transform.
		/// </summary>
		private void CreateHTMLFile(string xslfile, string xmlFile, string htmlFile)
		{
			XslTransform transform = new XslTransform();
			transform.Load(xslfile);
			transform.Transform(xmlFile, htmlFile, null);
		}
		/// <summary>
		/// Appends to the last top-level node of the storage file an xi:include element whose href
		/// is the view file name, then saves in place.
		/// </summary>
		private void CreateCommonXMlFile(string xmlFileStorage, string xmlFileView)
		{
			XmlDocument doc=new XmlDocument();
			doc.Load(xmlFileStorage);
			XmlElement root=doc.CreateElement("xi:include");
			XmlAttribute attr=null;
			attr=doc.CreateAttribute("href");
			attr.Value=xmlFileView;
			root.Attributes.Append(attr);
			attr=doc.CreateAttribute("xmlns:xi");
			attr.Value="http://www.w3.org/2001/XInclude";
			root.Attributes.Append(attr);
			doc.LastChild.AppendChild(root);
			doc.Save(xmlFileStorage);
		}
		/// <summary>
		/// Leaves an existing folder empty, or creates it, so output from an earlier report does
		/// not collide with the unique names handed out now.
		/// </summary>
		private void ClearDirectory(string path)
		{
			if (Directory.Exists(path))
			{
				DirectoryInfo dir=new DirectoryInfo(path);
				foreach(FileInfo file in dir.GetFileSystemInfos())
					file.Delete();
			}
			else
				Directory.CreateDirectory(path);			
		}
		/// <summary>
		/// Cleanup after a failed report: deletes the files folder with its files, the html, and
		/// the xml unless the caller asked to keep it.
		/// </summary>
		private void ClearAllFiles(string dirName,bool saveXml, string xmlFile,string htmlFile)
		{
			if (Directory.Exists(dirName))
			{
				string[] files=Directory.GetFiles(dirName);
				foreach (string one in files)
					File.Delete(one);
				Directory.Delete(dirName);
			}
			if (!saveXml) File.Delete(xmlFile);
			File.Delete(htmlFile);
		}
		/// <summary>
		/// With isSelected the copy holds only checked nodes and checked grid rows; otherwise it
		/// holds every non-deleted node with all data.
		/// </summary>
		public Node GetStorageRootNode(bool isSelected)
		{
			Node storageRootNode=null;
			if (isSelected)
				storageRootNode=GetSelectedTree(Common.Data.Root);
			else
				storageRootNode=GetLiveTree(Common.Data.Root);
			return storageRootNode;
		}

		/// <summary>
		/// Returns null for an empty bookmark list so ReportTo adds no bookmark node; otherwise
		/// wraps the bookmark object itself as the node's data.
		/// </summary>
		private Node GetBookmarks()
		{
			if (Common.View.Bookmarks.Nodes.Count==0)
				return null;
			else
			{
				Node bookmarkNode=new Node();
				bookmarkNode.DataEntity=Common.View.Bookmarks;
				return bookmarkNode;
			}
		}

		/// <summary>
		/// Likewise null when there are no attachments, so SaveBinaryRecurrent never sees an empty
		/// container.
		/// </summary>
		private Node GetAttachments()
		{
			if (Common.View.Attachments.Count == 0) 
				return null;
			else
			{
				Node attachmentNode = new Node();
				AttachmentContainer container = new AttachmentContainer(Common.View.Attachments);
				attachmentNode.DataEntity = container;
				return attachmentNode;
			}
		}
		private Node GetCaseInfo()
		{
			Node newCaseInfo=new Node();
			newCaseInfo.DataEntity=Common.View.CaseInfo;
			return newCaseInfo;
		}
		/// <summary>
		/// Adds acqInfo to the new root only when it has more than one child; otherwise the root
		/// comes back empty.
		/// </summary>
		private Node GetViewRootNode(Node acqInfo)
		{
			Node viewRootNode=new Node();
			if (acqInfo.Nodes.Count>1)
				viewRootNode.Add(acqInfo);
			return viewRootNode;
		}
		/// <summary>
		/// Round-trips through a RichTextBox control so the control does the RTF parsing and
		/// returns the plain text.
		/// </summary>
		public string GetTextFromRTF(string rtf)
		{
			System.Windows.Forms.RichTextBox rtb=new RichTextBox();
			rtb.Rtf=rtf;
			return rtb.Text;
		}
		/// <summary>
		/// Returns the RTF as the control writes it back, which is what SaveValue puts in the .rtf
		/// file.
		/// </summary>
		public string FixRTFText(string rtf)
		{
			RichTextBox rtb=new RichTextBox();
			rtb.Rtf=rtf;
			return rtb.Rtf;
		}
		/// <summary>
		/// Exports the whole live tree or only its checked part. Embedded binaries and attachments
		/// are written next to the report, then the tree is serialized to XML and transformed with
		/// xslfile. Only the name of filename is used: all output lands in the current directory,
		/// which the caller makes the target's folder, and the files folder is linked by its
		/// relative name. For example, "D:\out\case.htm" with type "html" gives "case.xml",
		/// "case.html" and the folder "case.html Files".
		/// </summary>
		public void ReportTo(string filename, string xslfile, 
										bool saveXml, bool isSelected, string type,  string AplicationName, 
										bool includeCaseInfo, bool includeAttachments)
		{	
			Node storageRootNode=null;
			Node caseInfoNode=null;
			Node bookmarks=null;
			Node attachmentNode=null;

			// Created before any output is written, because SaveBinaryRecurrent waits on it for
			// each node.
			threadmutex=new Mutex(false);

			// Optional nodes are gathered before anything is deleted, and are added to the copy
			// later inside the try.
			bookmarks=GetBookmarks();
			if (includeAttachments)
				attachmentNode = GetAttachments();

			if (includeCaseInfo)
				caseInfoNode=GetCaseInfo();

			// Clears the target path itself; the files written below use only the bare name and
			// land in the current directory.
			while (File.Exists(filename))
				File.Delete(filename);

			string xmlFile=System.IO.Path.GetFileNameWithoutExtension(filename)+".xml";
			string htmlFile=System.IO.Path.GetFileNameWithoutExtension(filename)+"."+type;
			// The folder for value files is named after the html file, e.g. "case.html Files", and
			// its relative name becomes the link base.
			string directoryName=htmlFile+" Files";
			try
			{
				storageRootNode=GetStorageRootNode(isSelected);

				// SaveValue and SaveAttachment read the output folder from the data root's entity,
				// so it must be set here before SaveBinaryRecurrent runs.
				Common.Data.Root.DataEntity=new Value(directoryName, DataType.Text, StorageType.Data, Common.Data.Root);
				// The copy's own root carries the same folder value, so the serialized XML records
				// where the files went.
				storageRootNode.DataEntity=new Value(directoryName, DataType.Text, StorageType.Data, storageRootNode);

				if (bookmarks!=null)
					storageRootNode.Add(bookmarks);

				if (caseInfoNode!=null)
					storageRootNode.Add(caseInfoNode);
				if (attachmentNode!=null)
					storageRootNode.Add(attachmentNode);
				// Made after the additions, which the finally block takes out even when this fails.
				ClearDirectory(directoryName);
				SaveBinaryRecurrent(storageRootNode);
				CreateXMLFile(AplicationName,storageRootNode,xmlFile);
				CreateHTMLFile(xslfile,xmlFile, htmlFile);
				if (!saveXml) File.Delete(xmlFile);
			}
			catch (System.IO.FileNotFoundException ex)
			{
				// All three handlers delete the partial output and rethrow, so a failed report
				// leaves no files behind.
				ClearAllFiles(directoryName, saveXml, xmlFile, htmlFile);
				throw ex;
			}
			catch(System.Threading.ThreadAbortException ex)
			{
				ClearAllFiles(directoryName, saveXml, xmlFile, htmlFile);
				throw ex;
			}
			catch(Exception ex)
			{
				ClearAllFiles(directoryName, saveXml, xmlFile, htmlFile);
				throw ex;
			}
			finally
			{
				// Takes the temporary nodes off the copy and clears its root entity, whether the
				// export succeeded or failed.
				if (storageRootNode!=null)
				{
					storageRootNode.DataEntity=null;
					if (bookmarks!=null)
						storageRootNode.Remove(bookmarks);
					if (caseInfoNode!=null)
						storageRootNode.Remove(caseInfoNode);
					if (attachmentNode!=null)
						storageRootNode.Remove(attachmentNode);
				}
				// Raised on every exit path, including failures.
				OnEnableCancelButton(true);
			}
		}
		/// <summary>
		/// Replaces each Path.InvalidPathChars character and then : / \ ! ? * with "_", so "Call
		/// 1/2?" becomes "Call 1_2_".
		/// </summary>
		public string CorrectFileName(string fileName)
		{
			char[] names=Path.InvalidPathChars;
			string nameStr=fileName;
			foreach (char one in names)
				nameStr=nameStr.Replace(one.ToString(),"_");
			return nameStr.Replace(":","_").Replace("/","_").Replace(@"\","_").Replace("!","_").Replace("?","_").Replace("*","_");
		}
		/// <summary>
		/// Builds a folder name from the node title that is free in directory, e.g. "Calls" when
		/// "Calls" exists gives "Calls(1)", or "Calls(2)" if that exists too.
		/// </summary>
		public string CreateUniqueDirName(Node node, string directory)
		{
			string dirName= CorrectFileName(node.Title);
			DirectoryInfo dirInfo=new DirectoryInfo(directory+System.IO.Path.DirectorySeparatorChar+dirName);
			if (dirInfo.Exists)
			{
				int suffix=0;
				while(dirInfo.Exists)
				{
					suffix++;
					dirInfo=new DirectoryInfo(directory+System.IO.Path.DirectorySeparatorChar+dirName+"("+suffix+")");
				}
				dirName=dirName+"("+suffix+")";
			}
			return dirName;
		}
		/// <summary>
		/// Copies the root's identity and property but not its data entity, which ReportTo sets;
		/// deleted children and their subtrees are dropped.
		/// </summary>
		private Node GetLiveTree(Node rootNode)
		{
			Node newRootNode=new Node(rootNode.Title, rootNode.NodeType);
			newRootNode.PhisicalName=rootNode.PhisicalName;
			newRootNode.Wrapper=rootNode.Wrapper;
			newRootNode.ExtStorage=rootNode.ExtStorage;

			if (rootNode.Property!=null)
				newRootNode.Property=GetProperty(rootNode.Property);
			foreach (Node child in rootNode.Nodes)
				if (!child.Deleted)
					newRootNode.Nodes.Add(GetLive(child));
			return newRootNode;
		}
		public string CreateUniqueFileName(Node node, string directory)
		{
			return CreateUniqueFileName(node,directory,"");
		}
		public string CreateUniqueFileName(Node node, string directory, string ext)
		{
			return CreateUniqueFileName(node.Title,directory,ext);
		}
		/// <summary>
		/// The suffix goes before the full extension, which is the name's own extension followed by
		/// ext: "a:b.jpg" with ".rtf" gives "a_b.jpg.rtf", and if that exists "a_b(1).jpg.rtf",
		/// "a_b(2).jpg.rtf" and so on.
		/// </summary>
		public string CreateUniqueFileName(string fileName, string directory, string ext)
		{
			string name=CorrectFileName(fileName);
			string fName=System.IO.Path.GetFileNameWithoutExtension(name);
			string ext2=System.IO.Path.GetExtension(name) + ext;
			FileInfo file = new FileInfo(directory+System.IO.Path.DirectorySeparatorChar+fName+ext2);
			if (file.Exists)
			{
				int suffix=0;
				while(file.Exists)
				{
					suffix++;
					file = new FileInfo(directory+System.IO.Path.DirectorySeparatorChar+fName+"("+suffix+")"+ext2);
				}
				fName=fName+"("+suffix+")";
			}
			return fName+ext2;

		}
		/// <summary>
		/// Works in place on the whole buffer: every byte below 32 or above 127 becomes 46, so the
		/// .txt copy contains only bytes in 32..127.
		/// </summary>
		private void ConvertByte(byte[] source)
		{
			for (int i=0; i<source.Length; i++)
				if (source[i]<32 || source[i] >127)
					source[i]=(byte)46;

		}
		/// <summary>
		/// Writes one value into the report folder and rewrites its Link to the file name relative
		/// to that folder; types that are neither RTF nor binary produce no file and return "".
		/// </summary>
		public string SaveValue(Value v)
		{
			string rootDirectory=((Value)Common.Data.Root.DataEntity).Link;
			fileName=String.Empty;
			// For RTF, Link holds the text itself on entry; the text is normalized first because
			// the next step overwrites Link with the new file name.
			if (v.Type==DataType.RtfText)
			{
				string rtf=FixRTFText(v.Link);
				v.Link=CreateUniqueFileName(v.Node,rootDirectory, ".rtf");
				fileName=rootDirectory+Path.DirectorySeparatorChar+v.Link;
				// The name was just picked to be unused, so this check normally passes; if not,
				// the existing file is kept and only the name is returned.
				if (!File.Exists(fileName))
				{
					StreamWriter writer=null;
					try
					{
						writer=new StreamWriter(fileName);
						writer.Write(rtf);
						writer.Close();
					}
					catch (System.Exception)
					{
						if (writer!=null)
							writer.Close();
						throw;
					}	
				}
			}
			else
				if (Common.Model.IsBinaryType(v.Type))
			{
				// Binary values get no extra extension; the readable copy is the same name with
				// ".txt" added.
				v.Link=CreateUniqueFileName(v.Node,rootDirectory);
				fileName=rootDirectory+Path.DirectorySeparatorChar+v.Link;
				// Both writers start as Stream.Null, so the finally block can close them even if
				// opening the value or a file fails.
				Stream writer=Stream.Null, writer2=Stream.Null;
				if (!File.Exists(fileName))
				{
					try
					{
						v.OpenStream();
						// CreateNew makes either open fail if the file is already there instead of
						// overwriting it.
						writer2=new FileStream(fileName+".txt", FileMode.CreateNew, FileAccess.Write);
						writer=new FileStream(fileName, FileMode.CreateNew, FileAccess.Write);
						int bufferSize=250;
						byte[] buffer=new byte[bufferSize];
						int count;
						byte[] crlf=new byte[]{13,10};
						// A do-while, so at least one read happens; for an empty stream count is
						// 0, nothing is copied, and the .txt gets just one line break.
						do
						{
							count=v.Stream.Read(buffer, 0, buffer.Length);
							// The raw bytes must be written before ConvertByte runs, because
							// ConvertByte changes the same buffer in place.
							writer.Write(buffer,0,count);
							ConvertByte(buffer);
							writer2.Write(buffer,0,count);
							// Each chunk of up to 250 bytes is followed by the crlf bytes, so the
							// .txt shows one chunk per line.
							writer2.Write(crlf,0,crlf.Length);
						}while(v.Stream.Position < v.Stream.Length);
					}
					finally
					{
						writer.Close();
						writer2.Close();
						v.CloseStream();
					}
				}
			}
			else fileName="";
			return fileName;
		}
		/// <summary>
		/// Names the attachment after its own file name, made unique in the report folder, and
		/// records that name on the attachment before saving it there.
		/// </summary>
		private void SaveAttachment(Attachment attachment)
		{
			string rootDirectory=((Value)Common.Data.Root.DataEntity).Link;
			fileName = String.Empty;
			attachment.UniqueFileName = CreateUniqueFileName(attachment.FileName,rootDirectory,"");
			fileName = rootDirectory+Path.DirectorySeparatorChar+attachment.UniqueFileName;
			attachment.Save(fileName);
		}
		#endregion

		/// <summary>
		/// A property node is copied with its full data, even for a checked-only report.
		/// </summary>
		private Node GetProperty(Node node)
		{
			Node newNode=new Node(node.Title, node.NodeType);
			// Through GetDataEntity with all set, every grid row of the property is kept.
			newNode.DataEntity= GetDataEntity(node,true);
			return newNode;

		}
		/// <summary>
		/// Allign selected tree for report output
		/// </summary>
		/// <param name="rootNode"></param>
		/// <returns></returns>
		private Node GetSelectedTree(Node rootNode)
		{
			// Like GetLiveTree, except that children are kept by their checked state rather than
			// their Deleted flag.
			Node newRootNode=new Node(rootNode.Title, rootNode.NodeType);
			newRootNode.PhisicalName=rootNode.PhisicalName;
			newRootNode.Wrapper=rootNode.Wrapper;
			newRootNode.ExtStorage=rootNode.ExtStorage;

			if (rootNode.Property!=null)
				newRootNode.Property=GetProperty(rootNode.Property);
			foreach (Node child in rootNode.Nodes)
				if (Common.Data.GetNodeChecked(child))
				{
					newRootNode.Nodes.Add(GetSelected(child));
				}
			return newRootNode;
		}
		/// <summary>
		/// Get selected data entity for report genereation
		/// </summary>
		/// <param name="node">Node</param>
		/// <param name="all">take all data or selected</param>
		/// <returns></returns>
		private DataEntity GetDataEntity(Node node, bool all)
		{
			// Returns null when the node has no data or its data is neither a GridValue nor a
			// Value.
			DataEntity dataEntity=null;
			if (node.DataEntity!=null)
			{
				if (node.DataEntity is GridValue)
				{
					// The new grid is built on the source node; columns are copied by title, and
					// rows are copied when all is set or the row is checked.
					dataEntity=new GridValue(node);
					foreach (Column c in ((GridValue)node.DataEntity).Columns)
						((GridValue)dataEntity).AddColumn(c.Title);

					foreach (Row r in ((GridValue)node.DataEntity).Rows)
					{
						if (all || Common.Data.GetRowChecked(r))
						{
							Row newRow=((GridValue)dataEntity).AddRow();
							for (int i=0; i<r.Values.Count; i++)
							{
								// RTF cells go through Clone, so SaveValue can later replace their
								// Link; other cells are added as the same instance.
								if (r[i].Type==DataType.RtfText)
								{
									try
									{
										newRow.AddValue(r[i].Clone() as Value);
									}
									catch(Exception)
									{
										// A cell whose clone fails is logged and left out, so that
										// row ends up with fewer values than columns.
										System.Diagnostics.Trace.WriteLine("[EXEPTION]: Can't convert Text to RTF");
									}
								}
								else
									newRow.AddValue(r[i]);
							}
						}
					}
				}
				// Single RTF values are cloned for the same reason as grid cells; other values are
				// shared with the source tree.
				if (node.DataEntity is Value)
				{
					if (((Value)node.DataEntity).Type==DataType.RtfText)
						dataEntity=((Value)node.DataEntity).Clone() as Value;
					else
						dataEntity=node.DataEntity;
				}
			}
			return dataEntity;
		}
		/// <summary>
		/// Gets selected nodes, values and columns
		/// </summary>
		/// <param name="node">Tree Node</param>
		/// <returns>Selected node</returns>
		private Node GetSelected(Node node)
		{
			// Grid data is filtered to checked rows; a child and its subtree are kept only when
			// the child itself is checked.
			Node newNode=new Node(node.Title, node.NodeType);
			newNode.PhisicalName=node.PhisicalName;
			newNode.Wrapper=node.Wrapper;
			newNode.ExtStorage=node.ExtStorage;

			if (node.Property!=null)
				newNode.Property=GetProperty(node.Property);

			newNode.DataEntity=GetDataEntity(node, false);
			foreach (Node child in node.Nodes)
			{
				if (Common.Data.GetNodeChecked(child))
				{
					newNode.Nodes.Add(GetSelected(child));
				}
			}
			return newNode;
		}
		/// <summary>
		/// Gets All existing nodes, values and columns
		/// </summary>
		/// <param name="node">Tree node</param>
		/// <returns>Selected tree</returns>
		private Node GetLive(Node node)
		{
			// Recursive counterpart of GetLiveTree; it also copies the node's data with every grid
			// row.
			Node newNode=new Node(node.Title, node.NodeType);
			newNode.PhisicalName=node.PhisicalName;
			newNode.Wrapper=node.Wrapper;
			newNode.ExtStorage=node.ExtStorage;
			if (node.Property!=null)
				newNode.Property=GetProperty(node.Property);
			newNode.DataEntity=GetDataEntity(node,true);
			foreach (Node child in node.Nodes)
			{
				if (!child.Deleted)
				{
					newNode.Nodes.Add(GetLive(child));
				}
			}
			return newNode;
		}
		/// <summary>
		/// Only Image, Sound and Binary count as binary; every other type, Number included, yields
		/// false.
		/// </summary>
		public bool IsBinaryType(DataType type)
		{
			bool found=false;
			switch(type)
			{
				case DataType.Image:
				case DataType.Sound:
				case DataType.Binary:
					found=true;
					break;
				case DataType.Number:
				default:
					found=false;
					break;
			}
			return found;
		}
		/// <summary>
		/// True for a node holding a binary Value or any GridValue; false for null, empty or other
		/// data.
		/// </summary>
		public bool CanExportData(Node node)
		{
			bool ok=false;
			if (node!=null && node.DataEntity != null)
				ok=(node.DataEntity is Value && IsBinaryType((node.DataEntity as Value).Type)) || node.DataEntity  is GridValue;
			return ok;
		}
		/// <summary>
		/// For non-Value data the entity is treated as a grid, and only a 1x1 grid whose single
		/// cell is binary counts as openable.
		/// </summary>
		public bool CanOpenData(Node node)
		{
			if (node!=null && node.DataEntity != null)
			{
				if (node.DataEntity is Value)
					return IsBinaryType((node.DataEntity as Value).Type);
				else
				{
					GridValue grid=node.DataEntity as GridValue;
					if (grid.Columns.Count==1 && grid.Rows.Count==1 && IsBinaryType(grid.Rows[0].Values[0].Type))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Delegates to the format's version check; Open refuses any file this rejects.
		/// </summary>
		public bool IsCurrentFormat(string fileName)
		{
			return format_.VersionControl(fileName);
		}
		/// <summary>
		/// Raises Closing, closes the format, then always clears, resets the names and raises
		/// Closed, even when the format close throws.
		/// </summary>
		public void Close()
		{
			Trace.Indent();
			Trace.WriteLine("Close","Model");
			OnDatabaseClosing();
			try
			{
				format_.Close();
			}
			finally
			{
				// ClearAll ends by setting IsDirty to true, and OnDatabaseClosed then sets it back
				// to false, so this order leaves a closed model clean.
				ClearAll();				
				name_=null;
				fileName=null;
				OnDatabaseClosed();
				Trace.Unindent();
			}
		}
		/// <summary>
		/// Does nothing when no database name is set.
		/// </summary>
		public void Save()
		{
			if (Database!=null && Database.Length>0)
				Save(Database);
		}
		/// <summary>
		/// Requires the file to exist already; settings are pushed from the view before the Saving
		/// event, so handlers see current values.
		/// </summary>
		private void Save(string filename)
		{
			Trace.Indent();
			Trace.WriteLine("Save "+filename,"Model");
			if (!File.Exists(filename))
			{
				Trace.WriteLine("File "+filename+" not exists");
				Trace.Unindent();
				throw new System.IO.FileNotFoundException("File "+filename+" not exists");
			}
			Common.View.UpdateSettings();
			OnDatabaseSaving();
			try
			{
				format_.Save(filename);
				name_=filename;
				IsDirty=false;
			}
			catch (GALRALIX.DatabaseModel.Storage.BadStorage)
			{
				// A BadStorage failure tears the model down like Close, without calling the
				// format's Close, and rethrows; OnDatabaseSaved is then skipped.
				OnDatabaseClosing();
				ClearAll();				
				name_=null;
				fileName=null;
				OnDatabaseClosed();
				Trace.Unindent();
				throw;
			}
			OnDatabaseSaved();
			Trace.Unindent();
		}

		/// <summary>
		/// Checks that the current database file exists, forces the service extension onto the
		/// target, copies through the format, and switches Database to the new name.
		/// </summary>
		public void SaveAs(string fileName)
		{

			Trace.Indent();
			if (!File.Exists(Database))
			{
				Trace.WriteLine("File "+Database+" not exists");
				Trace.Unindent();
				throw new FileNotFoundException("File "+Database+" not exists");
			}
			OnDatabaseSaving();
			// The comparison is case-insensitive on the given name: "case.CSZ" for a Cell service
			// is kept, while "case.txt" becomes "case.txt.csz".
			string ext=Path.GetExtension(fileName).ToLower();
			string targetExtension = ServiceToExt(Common.Service);
			if (ext!=targetExtension)
				fileName+=targetExtension;
			// Kept so an IO failure can reopen the database that was loaded before.
			string oldFileName=Database;
			try
			{
				format_.SaveAs(Database, fileName);
				Database=fileName;
			}
			catch(IOException ex)
			{
				// After an IO error the model is cleared and the old file is reopened, so the
				// caller gets the previous database back before the exception comes up.
				OnDatabaseClosing();
				ClearAll();				
				OnDatabaseClosed();
				Open(oldFileName);
				Trace.Unindent();
				throw ex;
			}
			catch (GALRALIX.DatabaseModel.Storage.BadStorage)
			{
				// BadStorage instead leaves the model closed with no name.
				OnDatabaseClosing();
				ClearAll();				
				name_=null;
				this.fileName=null;
				OnDatabaseClosed();
				Trace.Unindent();
				throw;
			}
			OnDatabaseSavedAs();
			Trace.Unindent();
		}
		/// <summary>
		/// Closes any current database first, then sets the name before the format creates the file
		/// and the Created event is raised.
		/// </summary>
		public void New(string filename)
		{
			Trace.Indent();
			Trace.WriteLine("New","Model");
			Close();
			name_=filename;
			format_.New(filename);
			OnDatabaseCreated();
			Trace.Unindent();
		}
		public void Open(string filename)
		{
			try
			{
				// The Opening event fires before Close, so its handlers still see the previous
				// database loaded.
				OnDatabaseOpening(filename);
				Close();
				// An unsupported version is raised as a plain Exception, so it skips the message
				// box below, which is only for ApplicationException.
				if (IsCurrentFormat(filename))
					format_.Open(filename);
				else
					throw new Exception("Not supported format");
				// Close has just set name_ to null, so this assigns the file name unless the
				// format's Open already set one.
				if (name_==null)
					name_=filename;
				OnDatabaseOpened();
			}
			catch(ApplicationException e)
			{
				MessageBox.Show(e.Source+"\n"+e.Message);
				throw e;
			}
		}
		/// <summary>
		/// Runs the format's Cleanup before its UnSaveObsolete, on the same file.
		/// </summary>
		public void UnSaveObsolete(string filename)
		{
			format_.Cleanup (filename);
			format_.UnSaveObsolete(filename);
		}
		public void Rollback()
		{
			format_.Rollback();
		}


		#region Events


		/// <summary>
		/// Most handlers get this model as sender; the opening handler gets only the file name, and
		/// the cleared, acquired and cancel-button handlers get no sender.
		/// </summary>
		public delegate void DatabaseCreatedEventHandler(object sender, EventArgs e);
		public delegate void DatabaseOpenedEventHandler(object sender, EventArgs e);
		public delegate void DatabaseOpeningEventHandler(string filename);
		public delegate void DatabaseChangedEventHandler(object sender, EventArgs e);
		public delegate void DatabaseClosedEventHandler(object sender, EventArgs e);
		public delegate void DatabaseSavedEventHandler(object sender, EventArgs e);
		public delegate void DatabaseSavedAsEventHandler(object sender, EventArgs e);

		public delegate void DatabaseClearedEventHandler();
		public delegate void DatabaseAcquiredEventHandler();
		public delegate void EnableCancelButtonEventHandler(bool enable);
		

		/// <summary>
		/// Clearing and Cleared are raised back to back with no work between them, and Cleared
		/// marks the model dirty.
		/// </summary>
		public void ClearAll()
		{
			OnDatabaseClearing();
			OnDatabaseCleared();
		}
		public enum Platform { Windows , Linux }


		private DatabaseCreatedEventHandler databaseCreated_;
		private DatabaseOpenedEventHandler databaseOpened_;
		private DatabaseOpeningEventHandler databaseOpening_;
		private DatabaseChangedEventHandler databaseChanged_;
		private DatabaseClosedEventHandler databaseClosed_;
		/// <summary>
		/// Closing reuses the Closed delegate type, and Saving and SavedAs reuse the Saved type
		/// below.
		/// </summary>
		private DatabaseClosedEventHandler databaseClosing_;
		private DatabaseSavedEventHandler databaseSaved_;
		private DatabaseSavedEventHandler databaseSavedAs_;
		private DatabaseSavedEventHandler databaseSaving_;
		private BookmarkCreatedEventHandler bookmarkCreated_;
		private BookmarkChangedEventHandler bookmarkChanged_;
		private BookmarkDeletedEventHandler bookmarkDeleted_;
		private DatabaseClearedEventHandler databaseClearing_;
		private DatabaseClearedEventHandler databaseCleared_;
		private DatabaseAcquiredEventHandler databaseAcquired_;
		private EnableCancelButtonEventHandler enableCancelButton_;

		/// <summary>
		/// Fixed to Windows, so Slash always returns a backslash.
		/// </summary>
		public Platform CurrentPlatform
		{
			get
			{
				return Platform.Windows;
			}
		}

		public string Slash
		{
			get
			{
				switch(CurrentPlatform)
				{
					case Platform.Linux:
						return "/";
					case Platform.Windows:
						return "\\";
					default:
						throw new Exception("Undefined platform");
				}
			}
		}

		public event DatabaseCreatedEventHandler DatabaseCreated
		{
			// Synchronized accessors lock on this instance while handlers are added or removed;
			// the On methods read the delegate fields without that lock.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				databaseCreated_+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				databaseCreated_-=value;
			}

		}

		public event DatabaseOpenedEventHandler DatabaseOpened
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				databaseOpened_+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				databaseOpened_-=value;
			}
		}

		public event DatabaseOpeningEventHandler DatabaseOpening
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				databaseOpening_+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				databaseOpening_-=value;
			}
		}

		public event DatabaseChangedEventHandler DatabaseChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				databaseChanged_+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				databaseChanged_-=value;
			}
		}

		public event DatabaseClosedEventHandler DatabaseClosed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				databaseClosed_+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				databaseClosed_-=value;
			}
		}
		public event DatabaseClosedEventHandler DatabaseClosing
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				databaseClosing_+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				databaseClosing_-=value;
			}
		}
		public event DatabaseSavedEventHandler DatabaseSaved
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				databaseSaved_+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				databaseSaved_-=value;
			}
		}

		public event DatabaseSavedEventHandler DatabaseSavedAs
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				databaseSavedAs_+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				databaseSavedAs_-=value;
			}
		}

		public event DatabaseSavedEventHandler DatabaseSaving
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				databaseSaving_+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				databaseSaving_-=value;
			}
		}
		public event BookmarkCreatedEventHandler BookmarkCreated
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				bookmarkCreated_+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				bookmarkCreated_-=value;
			}
		}
		public event BookmarkChangedEventHandler BookmarkChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				bookmarkChanged_+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				bookmarkChanged_-=value;
			}
		}
		public event BookmarkDeletedEventHandler BookmarkDeleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				bookmarkDeleted_+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				bookmarkDeleted_-=value;
			}
		}
		public event DatabaseClearedEventHandler DatabaseClearing
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				databaseClearing_+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				databaseClearing_-=value;
			}
		}
		public event DatabaseClearedEventHandler DatabaseCleared
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				databaseCleared_+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				databaseCleared_-=value;
			}
		}
		public event DatabaseAcquiredEventHandler DatabaseAcquired
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				databaseAcquired_+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				databaseAcquired_-=value;
			}
		}
		public event EnableCancelButtonEventHandler EnableCancelButton
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				enableCancelButton_+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				enableCancelButton_-=value;
			}
		}

		public void OnDatabaseCreated()
		{
			IsDirty=false;
			if (databaseCreated_!=null)
				databaseCreated_(this, EventArgs.Empty);
		}

		/// <summary>
		/// The Opened handlers run before the flag is cleared, so any change they flag during
		/// opening is discarded.
		/// </summary>
		public void OnDatabaseOpened()
		{
			if(databaseOpened_!=null)
				databaseOpened_(this, EventArgs.Empty);
			IsDirty=false;
		}

		public void OnDatabaseOpening(string filename)
		{
			if (databaseOpening_!=null)
				databaseOpening_(filename);
		}

		/// <summary>
		/// Marks the model dirty before the handlers run, so they see IsDirty true, subject to
		/// DetectChanges.
		/// </summary>
		public void OnDatabaseChanged()
		{
			IsDirty=true;
			if (databaseChanged_!=null)
				databaseChanged_(this, EventArgs.Empty);
		}

		public void OnDatabaseClosing()
		{
			if (databaseClosing_!=null)
				databaseClosing_(this, EventArgs.Empty);
		}

		public void OnDatabaseClosed()
		{
			IsDirty=false;
			if (databaseClosed_!=null)
				databaseClosed_(this, EventArgs.Empty);
		}
		public void OnDatabaseSaving()
		{
			if (databaseSaving_!=null)
				databaseSaving_(this, EventArgs.Empty);
		}

		public void OnDatabaseSaved()
		{
			IsDirty=false;
			if (databaseSaved_!=null)
				databaseSaved_(this, EventArgs.Empty);
		}

		public void OnDatabaseSavedAs()
		{
			IsDirty=false;
			if (databaseSavedAs_!=null)
				databaseSavedAs_(this, EventArgs.Empty);
		}


		/// <summary>
		/// The three bookmark raisers pass the bookmark's AcqInfo as sender instead of this model.
		/// </summary>
		public void OnBookmarkCreated(AcqInfo sender)
		{
			IsDirty=true;
			if (bookmarkCreated_!=null)
				bookmarkCreated_(sender, EventArgs.Empty);
		}
		public void OnBookmarkChanged(AcqInfo sender)
		{
			IsDirty=true;
			if (bookmarkChanged_!=null)
				bookmarkChanged_(sender, EventArgs.Empty);
		}
		public void OnBookmarkDeleted(AcqInfo sender)
		{
			IsDirty=true;
			if (bookmarkDeleted_!=null)
				bookmarkDeleted_(sender, EventArgs.Empty);
		}

		public void OnDatabaseClearing()
		{
			if (databaseClearing_!=null)
				databaseClearing_();
		}
		public void OnDatabaseCleared()
		{
			IsDirty=true;
			if (databaseCleared_!=null)
				databaseCleared_();
		}

		/// <summary>
		/// Clears the flag before the handlers run, so changes they flag stay recorded.
		/// </summary>
		public void OnDatabaseAcquired()
		{
			IsDirty=false;
			if (databaseAcquired_!=null)
				databaseAcquired_();
		}
		/// <summary>
		/// ReportTo calls this with true in its finally block at the end of every report.
		/// </summary>
		protected virtual void OnEnableCancelButton(bool enable)
		{
			if (enableCancelButton_!=null)
				enableCancelButton_(enable);
		}

		#endregion
	}
}
