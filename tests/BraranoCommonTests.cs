/*
 * Tests for the Brarano.Common helpers: ID-number checks, CSV and Word export, JSON, alert script
 * output, list and grid control filling, and system info values. Tests that need a web request
 * call Request() first; this points HttpContext.Current at a response that writes into the shared
 * page writer. Dispose clears the context after each test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.UI.WebControls;
using Brarano.Common;
using Brarano.Common.Utilities;
using Brarano.Common.Web;
using Xunit;

namespace Tests
{
    public class BraranoCommonTests : IDisposable
    {
        /// <summary>
        /// Every response made during one test writes here, and the writer is never cleared, so
        /// later assertions in a test also see output from its earlier requests.
        /// </summary>
        private readonly StringWriter page = new StringWriter();

        /// <summary>
        /// A request whose response goes to page.
        /// </summary>
        private void Request()
        {
            // Code that writes through HttpContext.Current.Response ends up in page. Each call
            // builds a new context but reuses the same writer.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/Default.aspx", ""), new HttpResponse(page));
        }

        public void Dispose()
        {
            // xUnit disposes the instance after each test. Clearing the context keeps it from
            // leaking into code that runs later on the same thread.
            HttpContext.Current = null;
        }

        /// <summary>
        /// A table named "Dept" with two string columns and two rows. The export and list tests
        /// expect exactly these values.
        /// </summary>
        private static DataTable Depts()
        {
            DataTable table = new DataTable("Dept");
            table.Columns.Add("Id");
            table.Columns.Add("Name");
            table.Rows.Add("01", "Sales");
            table.Rows.Add("02", "Support");
            return table;
        }

        [Fact]
        public void IdNumbersAreChecked()
        {
            CheckCard card = new CheckCard();
            Assert.True(card.Reg_IdentityCard("11010519491231002X"));
            // Age comes from the birth year in the number, so 1949 gives the current year minus
            // 1949.
            Assert.Equal(DateTime.Now.Year - 1949, card.Age);
            Assert.Equal("女", card.Xb);

            // The same number with only its last character changed is rejected, and Valid reports
            // the failed check.
            Assert.False(card.Reg_IdentityCard("110105194912310021"));
            Assert.False(card.Valid);
            // A 15-character number is accepted, while the 13-character one below is not.
            Assert.True(card.Reg_IdentityCard("110105491231003"));
            Assert.Equal("男", card.Xb);
            Assert.False(card.Reg_IdentityCard("1101054912310"));
        }

        [Fact]
        public void DataIsExportedAsCsvAndWord()
        {
            DataSet data = new DataSet();
            data.Tables.Add(Depts());
            // The expected layout is the table name, then a header line and one line per row with
            // a comma after every field, then a blank line after the table.
            Assert.Equal("Dept\nId,Name,\n01,Sales,\n02,Support,\n\n", Export.ExportCSV(data));

            Request();
            try
            {
                // The export may end the response by aborting the thread; ResetAbort cancels that
                // so the test reaches its assertions.
                new Export().ExportTocsv("部门", data);
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
            }
            // Only the body is checked; the file name passed in is not.
            Assert.Contains("Dept\nId,Name,\n01,Sales,", page.ToString());

            // A Word export is sent in the charset that its header declares.
            Request();
            try
            {
                new Export().ExportToDoc("部门", new Label { Text = "销售部" });
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
            }
            // page still holds the earlier CSV output, so this only shows that the label text was
            // written somewhere in it.
            Assert.Contains("销售部", page.ToString());
            // The true argument makes the comparison ignore case, for example "UTF-8" against
            // "utf-8".
            Assert.Equal(HttpContext.Current.Response.Charset, HttpContext.Current.Response.ContentEncoding.WebName, true);
        }

        [Fact]
        public void JsonGoesBothWays()
        {
            string json = JSONHelper.GetJSON<List<string>>(new List<string> { "a.jpg", "b\"c" });
            // The inner quote comes out escaped as \".
            Assert.Equal("[\"a.jpg\",\"b\\\"c\"]", json);
            Assert.Equal(new[] { "a.jpg", "b\"c" }, JSONHelper.ParseFormByJson<List<string>>(json));
            Assert.Equal("[\"a\",\"b\"]", JSONHelper.JSON(new List<string> { "a", "b" }));
            // An empty list serializes to "[]", not to an empty string.
            Assert.Equal("[]", JSONHelper.JSON(new List<string>()));
        }

        [Fact]
        public void AlertIsEncodedIntoThePage()
        {
            Request();
            JsCommon.alert("a\tb'c\u0010");
            // Flush pushes the buffered output into page before the assertions read it.
            HttpContext.Current.Response.Flush();
            // The tab is kept, the quote escaped (as \' or \u0027), code 16 dropped.
            Assert.StartsWith("<Script language='JavaScript'>alert('a\\tb\\", page.ToString());
            Assert.DoesNotContain("b'c", page.ToString());
            Assert.EndsWith("c');</Script>", page.ToString());
        }

        [Fact]
        public void ListControlsAreFilledFromTables()
        {
            InitWebControl init = new InitWebControl();
            DropDownList list = new DropDownList();
            init.InitDropDownList(list, init.GetListItem(Depts(), "Id", "Name"));
            // InitDropDownList puts a blank-valued item first, so the table rows start at index 1.
            Assert.Equal(new[] { "", "01", "02" }, new[] { list.Items[0].Value, list.Items[1].Value, list.Items[2].Value });
            // By default GetListItem builds each item's text as "Id - Name".
            Assert.Equal("01 - Sales", list.Items[1].Text);

            CheckBoxList checks = new CheckBoxList();
            // With false, the text is only the Name column. The third argument lists the items to
            // select, here the rows whose Id is '02'.
            init.InitCheckBoxList(checks, init.GetListItem(Depts(), "Id", "Name", false), init.GetListItem(Depts().Select("Id = '02'"), "Id", "Name"));
            Assert.Equal("Sales", checks.Items[0].Text);
            Assert.False(checks.Items[0].Selected);
            Assert.True(checks.Items[1].Selected);
        }

        [Fact]
        public void GridRowsAreNumberedAcrossPages()
        {
            GridView grid = new GridView { PageSize = 20, PageIndex = 2 };
            GridViewRow row = new GridViewRow(0, 0, DataControlRowType.DataRow, DataControlRowState.Normal);
            row.Cells.Add(new TableCell());
            // The number shown is PageIndex × PageSize + row index + 1, so 2 × 20 + 0 + 1 = 41,
            // written into cell 0.
            WebControlExt.setGridViewRowNo(grid, new GridViewRowEventArgs(row), 0);
            Assert.Equal("41", row.Cells[0].Text);

            GridViewRow header = new GridViewRow(-1, -1, DataControlRowType.Header, DataControlRowState.Normal);
            header.Cells.Add(new TableCell { Text = "No." });
            WebControlExt.setGridViewRowNo(grid, new GridViewRowEventArgs(header), 0);
            // A header row is left as it was.
            Assert.Equal("No.", header.Cells[0].Text);
        }

        [Fact]
        public void SystemInfoHasDefaultsAndMachineValues()
        {
            Assert.False(BaseSystemInfo.LogSQL);
            Assert.Equal("yyyy-MM-dd HH:mm:ss", BaseSystemInfo.DateTimeFormat);
            Assert.Equal("C:", BaseSystemInfo.StartupPath);

            Assert.NotEmpty(BaseSystemInfo.GetCPUSerialNo());
            // The pattern also accepts an empty string, so a machine where GetMacAddress returns
            // nothing still passes.
            Assert.Matches("^([0-9A-F]{2}(:[0-9A-F]{2})*)?$", BaseSystemInfo.GetMacAddress());
        }
    }
}
