/*
 * Tests the stored-procedure window on a TestDatabase, reaching it through the procedure folder of
 * the test database's tree (Folder(1)). One test takes the template through create, reopen, two
 * refused alters, an alter that takes, execution and drop, and then drops a procedure whose name
 * holds a quote. The other test shows that text that does not parse is refused before the server
 * is asked, while the unedited template reaches the server and gets its error.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using Obbetec.DatabaseManager;
using Obbetec.Manager.Forms;
using Xunit;

namespace ObbetecManager.Tests
{
	public class ProcedureTests
	{
		static Document EditorDocument(ProcedureForm form)
		{
			return Ui.Get<SyntaxEditor>(form, "procedureEditor").Document;
		}

		static ProcedureForm New(TableTests.TestDatabase s)
		{
			// Opens an empty ProcedureForm from the folder's Create Procedure handler.
			return s.Opened<ProcedureForm>(s.Folder(1), "CreateProcedureProcedureGroupContextMenuItem_Click");
		}

		[Fact]
		public void ProcedureFromTheTemplateIsCreatedOpenedAlteredOnlyWhenItParsesExecutedAndDropped()
		{
			using (TableTests.TestDatabase s = new TableTests.TestDatabase())
			{
				s.Sql("create table log (a int)");
				ProcedureForm form = New(s);
				// Fills the template's two placeholders, naming the procedure p with one insert as
				// its body; the same text must come back when p is reopened.
				string text = EditorDocument(form).Text.Replace("-- TODO: Add procedure name", "p").Replace("-- TODO: Add SQL statements", "insert into log values (1);");
				EditorDocument(form).Text = text;
				Ui.Click(form, "btnCreate_Click");
				form.Close();
				s.Refresh();
				// A second window for a procedure not yet made is left open, and reopening p below
				// must still work alongside it.
				New(s); // a window of a procedure not made yet stays open meanwhile

				form = s.Opened<ProcedureForm>(s.Folder(1).Nodes[0], "TreeView_DoubleClick");
				Assert.Equal(text, EditorDocument(form).Text);
				string message = null;
				// "make procedure" does not parse, so the window refuses it with a message and the
				// server and tree keep the one procedure.
				EditorDocument(form).Text = text.Replace("create procedure", "make procedure");
				Ui.Answer(DialogResult.OK, m => message = m);
				Ui.Click(form, "btnCreate_Click");
				Assert.Equal("Error parsing procedure text.", message);
				Assert.Single(s.Database.GetProcedureList());
				Assert.Single(s.Folder(1).Nodes);
				// This text parses, but the server rejects its missing table; the old body must
				// still be stored afterwards.
				EditorDocument(form).Text = text.Replace("log values (1)", "no_such_table values (5)");
				Ui.Answer(DialogResult.OK, m => message = m);
				Ui.Click(form, "btnCreate_Click"); // dropped, refused by the server, put back
				Assert.StartsWith("Error creating procedure.\n", message);
				Assert.Contains("values (1)", s.Database.GetProcedureList().Cast<Procedure>().Single().ProcedureSql);
				Assert.Single(s.Folder(1).Nodes);
				// A valid alter; the execution below must then insert 2, not 1.
				EditorDocument(form).Text = text.Replace("values (1)", "values (2)");
				Ui.Click(form, "btnCreate_Click");
				form.Close();

				TreeNode node = s.Folder(1).Nodes.Cast<TreeNode>().Single();
				QueryForm query = s.Opened<QueryForm>(node, "ExecuteProcedureContextMenuItem_Click");
				// A non-empty message pane is taken as the end of execution.
				Ui.WaitFor(() => Ui.Get<RichTextBox>(query, "messages").Text != "");
				Assert.Equal("EXEC p", Ui.Get<SyntaxEditor>(query, "queryEditor").Document.Text);
				Assert.Equal(new object[] { 2 }, s.Select("select a from log").Rows.Cast<DataRow>().Select(r => r["a"]));

				// Answers the drop confirmation with Yes before the drop handler runs.
				Ui.Answer(DialogResult.Yes);
				s.Menu(node, "DropProcedureContextMenuItem_Click");
				Assert.Empty(s.Folder(1).Nodes);
				Assert.Empty(s.Database.GetProcedureList());

				// The name holds a space and a single quote, so DropProcedure must quote it
				// correctly for the drop to work.
				s.Sql("create procedure \"the user's p\"() language sql as 'delete from log'");
				s.Database.DropProcedure("the user's p");
				Assert.Empty(s.Database.GetProcedureList());
			}
		}

		[Fact]
		public void UnparsableTextIsRefusedAndTheUntouchedTemplateGivesTheServersError()
		{
			using (TableTests.TestDatabase s = new TableTests.TestDatabase())
			{
				ProcedureForm form = New(s);
				string template = EditorDocument(form).Text;
				List<string> messages = new List<string>();
				EditorDocument(form).Text = "select 1";
				// Each message box text is added in order: the first from the parse refusal, the
				// second from the server.
				Ui.Answer(DialogResult.OK, messages.Add);
				Ui.Click(form, "btnCreate_Click");
				EditorDocument(form).Text = template;
				Ui.Answer(DialogResult.OK, messages.Add);
				Ui.Click(form, "btnCreate_Click");

				Assert.Equal("Error parsing procedure text.", messages[0]);
				Assert.StartsWith("Error creating procedure.\n", messages[1]);
				// Neither attempt leaves a procedure in the tree.
				Assert.Empty(s.Folder(1).Nodes);
			}
		}
	}
}
