// Stand-in for a session of the native acquisition core with a phone, which can't be had (see
// AcquisitionCore.cs). It runs on its own thread and raises the session's events from there:
//
//   opening  SessionOpening: progress text; in quick acquisition the wait between databases is
//            switched off; then the phone's help text (Back aborts), PIN and PUK when its file
//            has them. No phone file, or the phone on another port, fails the session.
//   opened   SessionOpened with the session.
//   requests DeviceProperties: DatabaseFinished with the device's properties table.
//            DeviceNext: the phone's password first, when its file has one; then the next
//            database of the connection, as DatabaseFinished with its tables and a message of
//            the acquisition result. After the last one, when the plug-in allows Continue
//            acquire, one batch of empty DataLocked tables names the databases not taken; then
//            SessionFinished.
//            DeviceCancel: SessionAborted. Finish: the session ends without an event.
//   parse    Parse data needs no phone: for each database of the connection that the plug-in
//            marks "parse" the session asks the program for the data of that name (a Ui
//            RequestDataDetails followed by an Item) and answers with the tables it parses from
//            it. The data holds records separated by zero bytes; "CONTACT|<name>|<number>" and
//            "SMS|<from>|<yyyy-MM-dd HH:mm>|<text>" records become a phonebook and an SMS
//            table, anything else is skipped.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace GALRALIX.Device.StandIn
{
	internal class CoreSession
	{
		internal enum RequestEnum
		{
			Properties,
			Next,
			Cancel,
			Finish
		}

		/// <summary>
		/// Values of the connection's AcquisitionType parameter, in the order of the program's
		/// AcquisitionTypes.
		/// </summary>
		private const int Acquisition = 0;
		private const int QuickAcquisition = 1;
		private const int ContinueAcquire = 2;
		private const int ParseData = 3;

		private const int Tries = 3;

		private Guid id = Guid.NewGuid();
		private PluginDescription plugin;
		private CoreConnection connection;
		private int mode;
		private PhoneFile phone = null;
		private BlockingCollection<RequestEnum> requests = new BlockingCollection<RequestEnum>();
		private volatile bool cancelled = false;
		private bool ended = false;
		private int next = 0;
		private bool passwordGiven = false;
		private bool placeholdersSent = false;
		private bool firstMessage = true;

		internal CoreSession(PluginDescription plugin, CoreConnection connection)
		{
			this.plugin = plugin;
			this.connection = connection;
			this.mode = connection.Parameters.Length > 0 ? connection.Parameters[0] : Acquisition;
		}

		internal void Start()
		{
			Thread thread = new Thread(new ThreadStart(Run));
			thread.IsBackground = true;
			thread.Name = "Acquisition core session";
			thread.Start();
		}

		internal void Request(RequestEnum request)
		{
			requests.Add(request);
		}

		/// <summary>
		/// Taken before any request still waiting.
		/// </summary>
		internal void Cancel()
		{
			cancelled = true;
			requests.Add(RequestEnum.Cancel);
		}

		#region Run
		private void Run()
		{
			try
			{
				if (mode != ParseData && !Open())
				{
					return;
				}
				AcquisitionCore.Raise(Api.Event.SessionOpened, new CoreSessionId(id));

				while (!ended)
				{
					RequestEnum request = requests.Take();
					if (cancelled)
					{
						Abort();
						return;
					}
					switch (request)
					{
						case RequestEnum.Properties:
							AcquisitionCore.Raise(Api.Event.DatabaseFinished, Ok(), phone.PropertiesTable());
							break;
						case RequestEnum.Next:
							Next();
							break;
						case RequestEnum.Finish:
							return;
					}
				}
			}
			catch (Exception ex)
			{
				// A handler that threw ends the session; one that throws again (its wizard is
				// gone) ends it without a word.
				Trace.WriteLine("-- [CoreSession] " + ex.Message + Environment.NewLine + ex.StackTrace);
				try
				{
					Fail(Status.ActionEnum.Acquisition, Status.ResultEnum.Exception, ex.Message, "");
				}
				catch (Exception again)
				{
					Trace.WriteLine("-- [CoreSession] " + again.Message);
				}
			}
		}

		/// <summary>
		/// Finds the phone on the port and passes its help text, PIN and PUK. False when the
		/// session ended here.
		/// </summary>
		private bool Open()
		{
			string model = connection.Device >= 0 && connection.Device < plugin.Models.Count ? (string)plugin.Models[connection.Device] : "";
			string port = connection.Port >= 0 && connection.Port < plugin.Ports.Count ? (string)plugin.Ports[connection.Port] : "";

			AcquisitionCore.Raise(Api.Event.SessionOpening,
				CoreUi.Integer(Ui.RequestEnum.UpdateProgress, -1),
				CoreUi.Text(Ui.RequestEnum.UpdateTextTopic, "Connecting to " + model + " on " + port));

			if (connection.Device >= 0 && connection.Device < plugin.PhoneFiles.Count)
			{
				phone = PhoneFile.Read((string)plugin.PhoneFiles[connection.Device]);
			}
			if (phone == null || phone.Port != port)
			{
				Fail(Status.ActionEnum.Connection, Status.ResultEnum.Device, "No device answers on " + port,
					"Check that the phone is switched on and that its cable is plugged in.");
				return false;
			}

			if (mode == QuickAcquisition)
			{
				AcquisitionCore.Raise(Api.Event.SessionOpening, CoreUi.Integer(Ui.RequestEnum.UpdateWait, 0));
			}

			if (phone.Help != null)
			{
				CoreUi help = CoreUi.Text(Ui.RequestEnum.RequestHelp, phone.Help);
				CoreUi back = new CoreUi(Ui.RequestEnum.UpdateText, RawData.TypeEnum.Integer, new byte[] { 0 });
				AcquisitionCore.Raise(Api.Event.SessionOpening, help, back);
				if (back.Data.Length > 0 && back.Data[0] != 0)
				{
					Abort();
					return false;
				}
			}

			if (phone.Pin != null && !AskPin())
			{
				Fail(Status.ActionEnum.Connection, Status.ResultEnum.Device, "Wrong PIN", "The SIM card is blocked.");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Three tries for the PIN, then, when the phone has a PUK, three for the PUK and a new
		/// PIN.
		/// </summary>
		private bool AskPin()
		{
			for (int left = Tries; left > 0; left--)
			{
				CoreUi pin = CoreUi.Text(Ui.RequestEnum.RequestPin, "");
				AcquisitionCore.Raise(Api.Event.SessionOpening, pin, CoreUi.Text(Ui.RequestEnum.UpdateText, left + "\0"));
				if (pin.GetText() == phone.Pin)
				{
					return true;
				}
			}
			if (phone.Puk == null)
			{
				return false;
			}
			for (int left = Tries; left > 0; left--)
			{
				CoreUi pin = CoreUi.Text(Ui.RequestEnum.RequestPuk, "");
				CoreUi puk = CoreUi.Text(Ui.RequestEnum.UpdateText, "");
				AcquisitionCore.Raise(Api.Event.SessionOpening, pin, puk, CoreUi.Text(Ui.RequestEnum.UpdateText, left + "\0"));
				if (puk.GetText() == phone.Puk)
				{
					phone.Pin = pin.GetText();
					return true;
				}
			}
			return false;
		}

		private bool AskPassword()
		{
			for (int left = Tries; left > 0; left--)
			{
				CoreUi password = CoreUi.Text(Ui.RequestEnum.RequestPassword, "");
				AcquisitionCore.Raise(Api.Event.DatabasePending, password);
				if (password.GetText() == phone.Password)
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		#region Databases
		/// <summary>
		/// Sends the next database, the batch of databases not taken, or SessionFinished.
		/// </summary>
		private void Next()
		{
			if (mode != ParseData && phone.Password != null && !passwordGiven)
			{
				if (!AskPassword())
				{
					Fail(Status.ActionEnum.Acquisition, Status.ResultEnum.Device, "Wrong password", "");
					return;
				}
				passwordGiven = true;
			}

			if (next < connection.Databases.Length)
			{
				int database = connection.Databases[next++];
				string name = (string)plugin.Databases[database];
				if (mode == ParseData)
				{
					Parse(database, name);
				}
				else
				{
					Send(name);
				}
				return;
			}

			if ((mode == Acquisition || mode == QuickAcquisition) && plugin.Continue && !placeholdersSent)
			{
				placeholdersSent = true;
				ArrayList children = new ArrayList();
				ArrayList names = new ArrayList();
				children.Add(Ok());
				for (int i = 0; i < plugin.Databases.Count; i++)
				{
					if (Array.IndexOf(connection.Databases, i) < 0)
					{
						CoreTable placeholder = new CoreTable();
						placeholder.Icon = Table.IconEnum.DataLocked;
						placeholder.Name = (string)plugin.Databases[i];
						children.Add(placeholder);
						names.Add(placeholder.Name);
					}
				}
				if (names.Count > 0)
				{
					AcquisitionCore.Raise(Api.Event.DatabaseFinished, children.ToArray());
					Inform("Not acquired", String.Join(", ", (string[])names.ToArray(typeof(string))) + ": Continue acquire can take them.");
					return;
				}
			}

			ended = true;
			AcquisitionCore.Raise(Api.Event.SessionFinished);
		}

		/// <summary>
		/// DatabaseFinished with the phone's tables of the database, then the result message.
		/// </summary>
		private void Send(string database)
		{
			ArrayList children = new ArrayList();
			children.Add(Ok());
			int records = 0;
			foreach (PhoneTable table in phone.TablesOf(database))
			{
				children.Add(table.ToCoreTable());
				records += table.Rows.Count;
			}
			AcquisitionCore.Raise(Api.Event.DatabaseFinished, children.ToArray());
			Inform(database, children.Count == 1 ? "Nothing found on the device." : records + " records acquired.");
		}

		/// <summary>
		/// Asks the program for the data of the database and sends what it parses from it.
		/// </summary>
		private void Parse(int database, string name)
		{
			if (!(bool)plugin.Parsable[database])
			{
				AcquisitionCore.Raise(Api.Event.DatabaseFinished, Ok());
				Inform(name, "The plug-in cannot parse it.");
				return;
			}

			CoreUi request = new CoreUi(Ui.RequestEnum.RequestDataDetails, RawData.TypeEnum.Binary, new byte[0]);
			AcquisitionCore.Raise(Api.Event.DatabasePending, request, new CoreItem(connection.Module, database, 0, name));

			ArrayList contacts = new ArrayList();
			ArrayList messages = new ArrayList();
			foreach (string record in Encoding.UTF8.GetString(request.Data).Split('\0'))
			{
				string[] fields = record.Split('|');
				if (fields[0] == "CONTACT" && fields.Length == 3)
				{
					contacts.Add(new string[] { fields[1], fields[2] });
				}
				else if (fields[0] == "SMS" && fields.Length == 4)
				{
					messages.Add(new string[] { fields[1], fields[2], fields[3] });
				}
			}

			ArrayList children = new ArrayList();
			children.Add(Ok());
			if (contacts.Count > 0)
			{
				children.Add(TextTable(name + " contacts", Table.IconEnum.BookPhone, new string[] { "Name", "Number" }, contacts));
			}
			if (messages.Count > 0)
			{
				children.Add(TextTable(name + " SMS", Table.IconEnum.BookSms, new string[] { "From", "Date", "Text" }, messages));
			}
			AcquisitionCore.Raise(Api.Event.DatabaseFinished, children.ToArray());
			Inform(name, (contacts.Count + messages.Count) + " records parsed.");
		}

		private static CoreTable TextTable(string name, Table.IconEnum icon, string[] captions, ArrayList rows)
		{
			CoreTable table = new CoreTable();
			table.Name = name;
			table.Icon = icon;
			table.Captions = captions;
			table.NumberRows = rows.Count;
			table.Data = new byte[rows.Count * captions.Length][];
			table.Types = new RawData.TypeEnum[rows.Count * captions.Length];
			for (int i = 0; i < rows.Count; i++)
			{
				string[] row = (string[])rows[i];
				for (int j = 0; j < captions.Length; j++)
				{
					table.Set(i * captions.Length + j, RawData.TypeEnum.UnicodeLittleEndian, Encoding.Unicode.GetBytes(row[j] + "\0"));
				}
			}
			return table;
		}
		#endregion

		#region Results
		/// <summary>
		/// A message of the acquisition result; the session's first one starts a new list.
		/// </summary>
		private void Inform(string caption, string text)
		{
			AcquisitionCore.Raise(Api.Event.DatabasePending,
				new CoreUi(Ui.RequestEnum.InformAcqResult, RawData.TypeEnum.Integer, new byte[] { 0 }),
				CoreUi.Text(Ui.RequestEnum.UpdateText, caption + "\0"),
				CoreUi.Text(Ui.RequestEnum.UpdateText, text + "\0"),
				new CoreUi(Ui.RequestEnum.UpdateText, RawData.TypeEnum.Integer, new byte[] { (byte)(firstMessage ? 1 : 0) }));
			firstMessage = false;
		}

		private static CoreStatus Ok()
		{
			return new CoreStatus(true, Status.ActionEnum.Acquisition, 0, "Acquisition", "Done", "");
		}

		private void Fail(Status.ActionEnum action, Status.ResultEnum result, string text, string advise)
		{
			ended = true;
			AcquisitionCore.Raise(Api.Event.SessionFailed, new CoreStatus(false, action, (int)result, action.ToString(), text, advise));
		}

		private void Abort()
		{
			ended = true;
			AcquisitionCore.Raise(Api.Event.SessionAborted, new CoreStatus(false, Status.ActionEnum.Acquisition, (int)Status.ResultEnum.Aborted,
				"Acquisition", "The acquisition was cancelled.", ""));
		}
		#endregion
	}
}
