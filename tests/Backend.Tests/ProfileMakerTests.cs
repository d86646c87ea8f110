/*
 * Drives the ProfileMaker MainForm end to end against a PostgreSQL database of the test cluster.
 * Each test seeds rows with Exec, then runs the form on its own STA thread through Ui. Inside, it
 * invokes private handlers by reflection with Call and answers the modal windows they open with
 * Answer, whose timer applies one queued step to each new window. Afterwards the rows are read
 * back with Column and Scalar, and the written files are checked. The database is created once per
 * process on first use, and the stub SQL scripts are run into it before every test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Npgsql;
using QuaneRen.Globals;
using QuaneRen.MP2003.ProfileMaker;
using Xunit;

namespace Backend.Tests
{
	/// <summary>
	/// ProfileMaker's jobs through MainForm against a database of the throwaway cluster (BACKEND_PG_PORT):
	/// the handlers are invoked, the modal dialogs answered by a timer, and the rows and files checked.
	/// </summary>
	[Collection("FileSettings")]
	public class ProfileMakerTests : IDisposable
	{
		/// <summary>
		/// Repository root, found by walking up from the test binaries to the directory that holds
		/// Backend.sln; the stub SQL scripts are found under it.
		/// </summary>
		private static readonly string Root = FindRoot();
		/// <summary>
		/// Read once; ConnectionString refuses to build a connection string while this is unset or
		/// empty.
		/// </summary>
		private static readonly string Port = Environment.GetEnvironmentVariable("BACKEND_PG_PORT");
		/// <summary>
		/// Lazy, so the database is dropped and created at most once per process, on the first
		/// query or dialog that needs its name.
		/// </summary>
		private static readonly Lazy<string> Database = new Lazy<string>(CreateDatabase);
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own directory for the
		/// settings file and any exported files.
		/// </summary>
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "pm-test-" + Guid.NewGuid().ToString("N"));

		public ProfileMakerTests()
		{
			Directory.CreateDirectory(_dir);
			// Every .sql file under stubs/db is joined in path order and sent as one batch. This
			// puts the schema and seed rows in place before the test adds its own rows.
			Exec(string.Join("\n", Directory.GetFiles(Path.Combine(Root, "stubs", "db"), "*.sql").OrderBy(f => f).Select(File.ReadAllText)));
			// Settings go to a file in this test's directory, so what the form saves can be read
			// back and the file is deleted with the directory.
			FileSettings.Init(Path.Combine(_dir, "ProfileMaker.xml"));
		}

		public void Dispose()
		{
			Directory.Delete(_dir, true);
		}

		#region Jobs

		[Fact]
		public void OpenConfigurationConnectsAndListsTablesAndLiveProfiles()
		{
			// Columns are ActionID, ActionName, IsActive, DelFlag, UpdateNum; profile 2 has
			// DelFlag 1 and must not be listed.
			Exec("insert into SAMgrAction values (1,'Касса',1,0,3),(2,'Старый',1,1,3)");
			Ui(form =>
			{
				Open(form);
				// The table grid is expected to list Clients then Goods in this order; the
				// table-fields test relies on Goods being row 1.
				Assert.Equal(new[] { "Clients", "Goods" }, ((DataTable)Field<DataGrid>(form, "ctlTableList").DataSource).Rows.Cast<DataRow>().Select(r => (string)r["DirName"]));
				Assert.Equal(new[] { "Касса" }, Profiles(form));
			});
			// The connection values typed into the dialog are persisted to FileSettings after a
			// successful open.
			Assert.Equal("127.0.0.1:" + Port, FileSettings.GetString("SrvLocation"));
			Assert.Equal("sa", FileSettings.GetString("Psw"));
			// The raw file must carry the password entry marked protected, while GetString above
			// returns it as typed.
			Assert.Contains("<Param key=\"Psw\" protected=\"1\">", File.ReadAllText(Path.Combine(_dir, "ProfileMaker.xml")));
		}

		[Fact]
		public void OpenConfigurationWithAWrongPasswordShowsTheConnectionError()
		{
			Ui(form =>
			{
				// Steps: fill the connection dialog with a bad password, then OK the message box,
				// whose text is seen[1].
				var seen = Answer(() => Call(form, "menuItemOpenProfile_Click"), ProfileDialog("wrong"), Ok);
				Assert.StartsWith("Не удалось подключиться к базе данных", seen[1]);
				Assert.Empty(Profiles(form));
			});
		}

		[Fact]
		public void ImportMaskAddsOneProfileWithTheMaskFieldsAndStampsTheUpdateNumbers()
		{
			// All sync directories are set to 3, so the new stamp expected below is 4.
			Exec("insert into SAMgrAction values (1,'Касса',1,0,3); update DataSyncDirs set UpdateNum = 3");
			string mask = Path.Combine(_dir, "mask.xml");
			File.WriteAllText(mask, "<Mask><Dir name=\"Goods\" fixed=\"1\"><Field name=\"GoodsName\"/><Field name=\"UpdateNum\"/></Dir>" +
				"<Dir name=\"Clients\"><Field name=\"ClientName\" default=\"1\"/><Field name=\"CardNum\"/></Dir></Mask>");
			Ui(form =>
			{
				// The import source is chosen inside the connection dialog, before its OK is
				// clicked.
				Open(form, f => { Check(f, "radioImportMask"); Text(f, "textImportPath", mask); });
				Assert.Equal(2, Profiles(form).Count);
			});
			// The imported profile takes the next ID after the seeded 1.
			Assert.StartsWith("Профиль из маски от ", (string)Scalar("select ActionName from SAMgrAction where ActionID = 2"));
			// Only two of the four mask fields are expected to be stored, each stamped one above
			// the sync number: 3 becomes 4.
			Assert.Equal(new[] { "Clients.ClientName.4", "Goods.GoodsName.4" },
				Column("select DirName || '.' || FieldName || '.' || UpdateNum from SAMgrActionFields where ActionID = 2 order by 1"));
			// Both directories the import writes to have their sync numbers raised from 3 to 4.
			Assert.Equal(new[] { "SAMgrAction.4", "SAMgrActionFields.4" }, Column("select DirName || '.' || UpdateNum from DataSyncDirs order by 1"));
		}

		[Fact]
		public void ConfigFileIsCreatedFromLiveProfilesAndImportsBackReplacingTheCurrentOnes()
		{
			// Profile 5 is live but inactive and has one field; profile 6 is deleted and must not
			// be exported.
			Exec("insert into SAMgrAction values (5,'Касса',0,0,3),(6,'Удалён',1,1,3); insert into SAMgrActionFields values (5,'Goods','price',0,3)");
			string file = Path.Combine(_dir, "profiles.xml");
			Ui(form =>
			{
				Open(form);
				// The first step fills the save dialog; Ok then answers the confirmation box.
				var seen = Answer(() => Call(form, "menuItemCreateCfgFile_Click"), SaveAs(form, file), Ok);
				Assert.Equal("Файл конфигурации создан", seen[1]);
			});
			// The tables are reset to one unrelated live profile, so the import has something to
			// replace.
			Exec("delete from SAMgrActionFields; delete from SAMgrAction; insert into SAMgrAction values (1,'Другой',1,0,3)");
			Ui(form =>
			{
				Open(form, f => { Check(f, "radioImportCfg"); Text(f, "textImportPath", file); });
				Assert.Equal(new[] { "Касса" }, Profiles(form));
			});
			// The replaced profile is kept but marked deleted (DelFlag 1), and the imported
			// profile 5 returns live.
			Assert.Equal(new[] { "1.Другой.1", "5.Касса.0" }, Column("select ActionID || '.' || ActionName || '.' || DelFlag from SAMgrAction order by 1"));
			// The field comes back stamped 2, not its exported 3.
			Assert.Equal(new[] { "5.Goods.price.0.2" }, Column("select ActionID || '.' || DirName || '.' || FieldName || '.' || DelFlag || '.' || UpdateNum from SAMgrActionFields"));
		}

		[Fact]
		public void SqlScriptHoldsTheLiveProfilesInCp1251AndRunsInPsql()
		{
			// The doubled quote checks escaping in the script; the deleted profile 2 and the
			// deleted barcode field must be left out.
			Exec("insert into SAMgrAction values (1,'Касса ''1''',1,0,7),(2,'Удалён',1,1,7); insert into SAMgrActionFields values (1,'Goods','price',0,7),(1,'Goods','barcode',1,7)");
			string file = Path.Combine(_dir, "profiles.sql");
			Ui(form =>
			{
				Open(form);
				var seen = Answer(() => Call(form, "menuItemCreateSQL_Click"), SaveAs(form, file), Ok);
				Assert.Equal("SQL-скрипт создан", seen[1]);
			});
			string nl = Environment.NewLine;
			// Exact expected script: seeded UpdateNum 7 is written as 2, and a blank line follows
			// the profile insert before its field inserts.
			Assert.Equal("insert into SAMgrAction(ActionID,ActionName,IsActive,DelFlag,UpdateNum) values(1,'Касса ''1''',1,0,2);" + nl + nl +
				"insert into SAMgrActionFields(ActionID,DirName,FieldName,DelFlag,UpdateNum) values(1,'Goods','price',0,2);" + nl,
				File.ReadAllText(file, Encoding.GetEncoding(1251)));
			// The tables are emptied so that the rows found afterwards can only come from running
			// the script.
			Exec("delete from SAMgrActionFields; delete from SAMgrAction");
			// Loading through psql with WIN1251 client encoding shows the cp1251 bytes and the
			// escaping are valid SQL.
			Psql(file);
			Assert.Equal(new[] { "1.Касса '1'.1.0.2" }, Column("select ActionID || '.' || ActionName || '.' || IsActive || '.' || DelFlag || '.' || UpdateNum from SAMgrAction"));
			// count(*) comes back as a 64-bit integer, hence 1L.
			Assert.Equal(1L, Scalar("select count(*) from SAMgrActionFields"));
		}

		[Fact]
		public void AddProfileInsertsItAndRefusesADuplicateName()
		{
			// A deleted profile already holds the name, so the first add must still succeed.
			Exec("insert into SAMgrAction values (3,'Склад',1,1,3)");
			Ui(form =>
			{
				Open(form);
				// The first add succeeds with no message box; the new row gets ID 4, inactive.
				Answer(() => Call(form, "btnAdd_Click"), ItemDialog("Склад", false));
				// A second add with the same name, now live, is refused with a message box.
				var seen = Answer(() => Call(form, "btnAdd_Click"), ItemDialog("Склад", true), Ok);
				Assert.Equal("Профиль «Склад» уже существует", seen[1]);
				Assert.Equal(new[] { "Склад" }, Profiles(form));
			});
			Assert.Equal(new[] { "3.1", "4.0" }, Column("select ActionID || '.' || DelFlag from SAMgrAction order by 1"));
			Assert.Equal(0, Convert.ToInt32(Scalar("select IsActive from SAMgrAction where ActionID = 4")));
			// The SAMgrAction sync number is expected to be 2 after the one successful add.
			Assert.Equal(2, Convert.ToInt32(Scalar("select UpdateNum from DataSyncDirs where DirName = 'SAMgrAction'")));
		}

		[Fact]
		public void EditProfileRenamesItAndRefusesAnotherProfilesName()
		{
			// The edit handler acts on the current profile, the first row, which is Касса.
			Exec("insert into SAMgrAction values (1,'Касса',1,0,3),(2,'Склад',1,0,3); update DataSyncDirs set UpdateNum = 3");
			Ui(form =>
			{
				Open(form);
				var seen = Answer(() => Call(form, "btnEdit_Click"), ItemDialog("Склад", true), Ok);
				Assert.Equal("Профиль «Склад» уже существует", seen[1]);
				// With a free name the rename goes through; active is false, so IsActive becomes
				// 0.
				Answer(() => Call(form, "btnEdit_Click"), ItemDialog("Касса 2", false));
				Assert.Equal(new[] { "Касса 2", "Склад" }, Profiles(form));
			});
			// Only the edited row changes: renamed, inactive, stamped 3 + 1 = 4; the other row
			// keeps its values.
			Assert.Equal(new[] { "1.Касса 2.0.4", "2.Склад.1.3" }, Column("select ActionID || '.' || ActionName || '.' || IsActive || '.' || UpdateNum from SAMgrAction order by 1"));
		}

		[Fact]
		public void DeleteProfileMarksItAndItsFieldsDeleted()
		{
			Exec("insert into SAMgrAction values (1,'Касса',1,0,3),(2,'Склад',1,0,3); insert into SAMgrActionFields values (1,'Goods','price',0,3),(2,'Goods','price',0,3)");
			Ui(form =>
			{
				Open(form);
				// The only window is the confirmation; Yes deletes the selected first profile.
				var seen = Answer(() => Call(form, "btnDel_Click"), Yes);
				Assert.Equal("Удалить профиль «Касса»?", seen[0]);
				Assert.Equal(new[] { "Склад" }, Profiles(form));
			});
			// The deleted profile and its field get DelFlag 1 and stamp 2, though they held 3. The
			// edit test set DataSyncDirs to 3 and expects 4, while this test leaves DataSyncDirs
			// as the stub scripts set it.
			Assert.Equal(new[] { "1.1.2", "2.0.3" }, Column("select ActionID || '.' || DelFlag || '.' || UpdateNum from SAMgrAction order by 1"));
			Assert.Equal(new[] { "1.1.2", "2.0.3" }, Column("select ActionID || '.' || DelFlag || '.' || UpdateNum from SAMgrActionFields order by 1"));
		}

		[Fact]
		public void DeleteAllProfilesMarksEveryRowDeleted()
		{
			Exec("insert into SAMgrAction values (1,'Касса',1,0,3),(2,'Склад',1,0,3); insert into SAMgrActionFields values (2,'Goods','price',0,3)");
			Ui(form =>
			{
				Open(form);
				Answer(() => Call(form, "btnDelAll_Click"), Yes);
				Assert.Empty(Profiles(form));
			});
			// Rows are kept but none may remain live, in either table.
			Assert.Equal(0L, Scalar("select count(*) from SAMgrAction where DelFlag = 0"));
			Assert.Equal(0L, Scalar("select count(*) from SAMgrActionFields where DelFlag = 0"));
		}

		[Fact]
		public void ActivateCheckBoxClickedThreeTimesWritesIsActiveAndTheWindowGoesOn()
		{
			Exec("insert into SAMgrAction values (1,'Касса',1,0,3); insert into SAMgrActionFields values (1,'Clients','clientname',0,3)");
			var seen = new List<string>();
			Ui(form =>
			{
				Open(form);
				ListViewItem item = Field<ListView>(form, "ctlProfile").Items[0];
				// Three clicks alternate IsActive 1 → 0 → 1 → 0, and each click raises UpdateNum
				// by one from the seeded 3: 2, 3, 4.
				for (int click = 0; click < 3; click++)
				{
					// A click on the check box: ItemCheck on the press, MouseUp on the release.
					item.Checked = !item.Checked;
					// The handler is called directly with a left-button release at (5, 5), as a
					// real click would deliver it.
					Call(form, "ctlProfile_MouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
					// Lets the messages posted by the check change and the handler run before the
					// database is read.
					Application.DoEvents();
					seen.Add(Column("select IsActive || '.' || UpdateNum from SAMgrAction").Single());
				}
				// After the clicks the form must still show the profile's field, which is the
				// "window goes on" part.
				Assert.Equal(new[] { "clientname" }, Names(Field<DataGrid>(form, "ctlProfileFields")));
			});
			Assert.Equal(new[] { "0.2", "1.3", "0.4" }, seen);
		}

		[Fact]
		public void TableFieldsAreListedAddedToTheProfileAndRemoved()
		{
			Exec("insert into SAMgrAction values (1,'Касса',1,0,3); insert into SAMgrActionFields values (1,'Goods','goodsname',0,3)");
			Ui(form =>
			{
				Open(form);
				DataGrid tables = Field<DataGrid>(form, "ctlTableList");
				// Row 1 of the table grid is Goods, so the field grid fills with Goods' columns.
				tables.CurrentCell = new DataGridCell(1, 0);
				DataGrid tableFields = Field<DataGrid>(form, "ctlTableFields");
				List<string> names = Names(tableFields);
				Assert.Equal(new[] { "barcode", "delflag", "goodsid", "price" }, names.OrderBy(n => n));
				// Selects price among the columns, whatever order the grid lists them in.
				tableFields.CurrentRowIndex = names.IndexOf("price");
				Call(form, "btnAddField_Click");
				Assert.Equal(new[] { "goodsname", "price" }, Names(Field<DataGrid>(form, "ctlProfileFields")).OrderBy(n => n));
				// Selects the profile's existing field for removal.
				Field<DataGrid>(form, "ctlProfileFields").CurrentRowIndex = Names(Field<DataGrid>(form, "ctlProfileFields")).IndexOf("goodsname");
				Call(form, "btnRemoveField_Click");
				Assert.Equal(new[] { "price" }, Names(Field<DataGrid>(form, "ctlProfileFields")));
			});
			// The removed field stays as a row marked deleted with its old stamp 3; the added one
			// is live with stamp 2.
			Assert.Equal(new[] { "goodsname.1.3", "price.0.2" }, Column("select FieldName || '.' || DelFlag || '.' || UpdateNum from SAMgrActionFields order by 1"));
		}

		[Fact]
		public void AboutShowsTheDialogAndExitClosesTheWindow()
		{
			Ui(form =>
			{
				// The About button goes through the toolbar handler; the About window has no
				// message text, so Close returns its type name.
				var seen = Answer(() => Call(form, "toolBarMain_ButtonClick", new ToolBarButtonClickEventArgs(Field<ToolBarButton>(form, "btnAbout"))), Ok);
				Assert.Equal("AboutForm", seen[0]);
				Call(form, "menuItemExit_Click");
				// Exit may either dispose or just hide the main form; both count as closed.
				Assert.True(form.IsDisposed || !form.Visible);
			});
		}

		#endregion

		#region Dialog rules

		[Fact]
		public void ProfileDialogsRefuseABlankNameAndAMissingImportFile()
		{
			Ui(form =>
			{
				// The message text comes first because the box is answered while the item step is
				// still inside its OK click. The dialog then stays open and is answered again by
				// the next step.
				var seen = Answer(() => Call(form, "btnAdd_Click"), ItemDialog(" ", true), Ok, Cancel);
				Assert.Equal(new[] { "Введите название профиля", "ProfileItemForm", "ProfileItemForm" }, seen);
				// The import file does not exist, so the connection dialog refuses it the same way
				// and stays open.
				seen = Answer(() => Call(form, "menuItemOpenProfile_Click"), ProfileDialog("sa", f => { Check(f, "radioImportMask"); Text(f, "textImportPath", "/nonexistent.xml"); }), Ok, Cancel);
				Assert.Equal(new[] { "Файл не найден: /nonexistent.xml", "ProfileForm", "ProfileForm" }, seen);
			});
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Opens the configuration with the right password and an optional import setup. Only the
		/// connection dialog may appear, so any error box fails the test.
		/// </summary>
		private void Open(MainForm form, Action<Form> import = null)
		{
			var seen = Answer(() => Call(form, "menuItemOpenProfile_Click"), ProfileDialog("sa", import));
			Assert.Equal(new[] { "ProfileForm" }, seen);
		}

		/// <summary>
		/// Step that fills the connection dialog with the test server, database and login, lets the
		/// caller choose an import, and clicks OK.
		/// </summary>
		private Func<Form, string> ProfileDialog(string password, Action<Form> import = null)
		{
			return f =>
			{
				Text(f, "textSrvLocation", "127.0.0.1:" + Port);
				Text(f, "textBaseName", Database.Value);
				Text(f, "textLogin", "sa");
				Text(f, "textPassword", password);
				import?.Invoke(f);
				Find<Button>(f, "btnOK").PerformClick();
				return f.GetType().Name;
			};
		}

		/// <summary>
		/// Step that fills the profile name and active flag in the item dialog and clicks OK.
		/// </summary>
		private static Func<Form, string> ItemDialog(string name, bool active)
		{
			return f =>
			{
				Text(f, "textProfName", name);
				Find<CheckBox>(f, "checkProfActive").Checked = active;
				Find<Button>(f, "btnOK").PerformClick();
				return f.GetType().Name;
			};
		}

		/// <summary>
		/// The file name is set on the SaveFileDialog held by MainForm, through FileDialog's
		/// private fileNameComboBox field. Only an implementation that has this field works; its
		/// accept button is then pressed on the shown window.
		/// </summary>
		private static Func<Form, string> SaveAs(MainForm form, string path)
		{
			return f =>
			{
				SaveFileDialog dialog = Field<SaveFileDialog>(form, "scriptFileDialog");
				((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).Text = path;
				f.AcceptButton.PerformClick();
				return "file";
			};
		}

		private static string Ok(Form f)
		{
			return Close(f, DialogResult.OK);
		}

		private static string Yes(Form f)
		{
			return Close(f, DialogResult.Yes);
		}

		private static string Cancel(Form f)
		{
			return Close(f, DialogResult.Cancel);
		}

		/// <summary>
		/// A message box gives its text, another dialog its type name.
		/// </summary>
		private static string Close(Form f, DialogResult result)
		{
			FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			// Setting DialogResult on a modal form ends its ShowDialog, which returns this result
			// to the code that opened it.
			f.DialogResult = result;
			return text != null ? (string)text.GetValue(f) : f.GetType().Name;
		}

		/// <summary>
		/// Runs the action while a timer answers each modal window that it opens with the next step, and
		/// returns what the steps saw. A window beyond the steps is cancelled.
		/// </summary>
		private static List<string> Answer(Action action, params Func<Form, string>[] steps)
		{
			var seen = new List<string>();
			var handled = new HashSet<Form>();
			var queue = new Queue<Func<Form, string>>(steps);
			// A Windows Forms timer ticks on the UI thread, including inside the nested loops of
			// ShowDialog. It can therefore reach windows while action is blocked in them.
			using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
			{
				timer.Tick += (s, e) =>
				{
					// The last visible modal window not yet answered is taken as the newest one.
					Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !handled.Contains(f));
					if (dialog == null)
					{
						return;
					}
					// Marked before the step runs, so ticks while the step is pending do not
					// answer the same window twice.
					handled.Add(dialog);
					Func<Form, string> step = queue.Count > 0 ? queue.Dequeue() : Cancel;
					// Run after the tick, so that the timer goes on answering a window that the step opens.
					dialog.BeginInvoke(new Action(() =>
					{
						seen.Add(step(dialog));
						// A dialog that stays open (refused input) is answered again by the next step.
						if (dialog.DialogResult == DialogResult.None)
						{
							handled.Remove(dialog);
						}
					}));
				};
				timer.Start();
				// Runs on the UI thread and returns only once every window it opened has closed;
				// the timer is disposed afterwards.
				action();
			}
			return seen;
		}

		private static void Ui(Action<MainForm> test)
		{
			Exception error = null;
			// Windows Forms needs a single-threaded apartment, so the form lives on a new STA
			// thread rather than the test runner's.
			var thread = new Thread(() =>
			{
				try
				{
					using (var form = new MainForm())
					{
						form.Show();
						// Lets the messages from Show be handled before the test touches the form.
						Application.DoEvents();
						test(form);
					}
				}
				catch (Exception e)
				{
					error = e;
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (error != null)
			{
				// A failure on the UI thread is carried over and rethrown on the test thread, so
				// xUnit sees it.
				throw new Exception("UI test failed", error);
			}
		}

		private static void Call(MainForm form, string handler, EventArgs args = null)
		{
			try
			{
				// Handlers are private, and all called here take a sender and event args; the
				// sender is null and the args default to EventArgs.Empty.
				typeof(MainForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, args ?? EventArgs.Empty });
			}
			catch (TargetInvocationException e)
			{
				// Unwraps reflection's wrapper so the handler's own exception, or a failed
				// assertion, reaches the test.
				throw e.InnerException;
			}
		}

		private static T Field<T>(MainForm form, string name)
		{
			return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		private static T Find<T>(Form form, string name) where T : Control
		{
			// Searches nested controls; Single fails the test if the name is missing or occurs
			// twice.
			return (T)form.Controls.Find(name, true).Single();
		}

		private static void Text(Form form, string name, string text)
		{
			Find<TextBox>(form, name).Text = text;
		}

		private static void Check(Form form, string name)
		{
			Find<RadioButton>(form, name).Checked = true;
		}

		private static List<string> Profiles(MainForm form)
		{
			// The profile name is the list view's second column.
			return Field<ListView>(form, "ctlProfile").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToList();
		}

		private static List<string> Names(DataGrid grid)
		{
			return ((DataTable)grid.DataSource).Rows.Cast<DataRow>().Select(r => (string)r["FieldName"]).ToList();
		}

		private static string ConnectionString(string database)
		{
			if (string.IsNullOrEmpty(Port))
			{
				throw new InvalidOperationException("BACKEND_PG_PORT is not set: run the tests through test.sh");
			}
			// Pooling is off, so each using block really closes its server session.
			return $"Host=127.0.0.1;Port={Port};Database={database};Username=sa;Password=sa;Pooling=false";
		}

		private static string CreateDatabase()
		{
			// The process ID keeps databases of separate test processes apart; a leftover with the
			// same name is dropped first.
			string name = "profilemaker_test_" + Process.GetCurrentProcess().Id;
			// The test database is created from a connection to the existing DataServer database.
			using (var connection = new NpgsqlConnection(ConnectionString("DataServer")))
			{
				connection.Open();
				new NpgsqlCommand($"drop database if exists {name}; ", connection).ExecuteNonQuery();
				new NpgsqlCommand($"create database {name}", connection).ExecuteNonQuery();
			}
			return name;
		}

		private static object Scalar(string sql)
		{
			using (var connection = new NpgsqlConnection(ConnectionString(Database.Value)))
			{
				connection.Open();
				// A new connection per query; for a batch, the first column of the first row of
				// the first result is returned.
				return new NpgsqlCommand(sql, connection).ExecuteScalar();
			}
		}

		private static void Exec(string sql)
		{
			// Raising the message level keeps server notices from the scripts out of the output.
			Scalar("set client_min_messages = warning;" + sql);
		}

		private static List<string> Column(string sql)
		{
			var result = new List<string>();
			using (var connection = new NpgsqlConnection(ConnectionString(Database.Value)))
			{
				connection.Open();
				using (var reader = new NpgsqlCommand(sql, connection).ExecuteReader())
				{
					while (reader.Read())
					{
						// Read as text, so queries build one string per row with || concatenation.
						result.Add(reader.GetString(0));
					}
				}
			}
			return result;
		}

		private static void Psql(string file)
		{
			// Takes the psql of the highest-sorting version directory under /usr/lib/postgresql.
			string psql = Directory.GetDirectories("/usr/lib/postgresql").OrderBy(d => d).Last() + "/bin/psql";
			// -X skips any psqlrc and -q quiets output; ON_ERROR_STOP makes a failing statement
			// end psql with a nonzero exit code.
			var info = new ProcessStartInfo(psql, $"-X -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p {Port} -U sa -d {Database.Value} -f {file}")
			{
				UseShellExecute = false,
				RedirectStandardError = true
			};
			info.EnvironmentVariables["PGPASSWORD"] = "sa";
			// Tells the server the script is cp1251, so the Cyrillic names load correctly.
			info.EnvironmentVariables["PGCLIENTENCODING"] = "WIN1251";
			using (var process = Process.Start(info))
			{
				// Standard error is read to the end before waiting, so a full pipe cannot block
				// the child; its text becomes the failure message.
				string error = process.StandardError.ReadToEnd();
				process.WaitForExit();
				Assert.True(process.ExitCode == 0, error);
			}
		}

		private static string FindRoot()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "Backend.sln")))
			{
				dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
			}
			return dir;
		}

		#endregion
	}
}
