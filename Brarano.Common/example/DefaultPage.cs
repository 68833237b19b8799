/*
 * Builds an in-memory department table and staff table, fills four list controls and a grid from
 * them through InitWebControl, then gathers ID number checks, checked grid IDs, JSON, settings and
 * machine values into one text block and shows a script message. Only after all that does the
 * export query value pick an export; any other value, or none, leaves the page as rendered.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Brarano.Common;
using Brarano.Common.Utilities;
using Brarano.Common.Web;

namespace Example
{
    /// <summary>
    /// The example page: list controls and a grid filled through the library, an ID number check,
    /// JSON, a script message, the settings and machine values; ?export=doc|xls|htm|csv exports.
    /// </summary>
    public class DefaultPage : Page
    {
        /// <summary>
        /// Protected fields with the markup's control IDs; the page class compiled from the markup
        /// assigns them before Page_Load runs.
        /// </summary>
        protected DropDownList ddlDept;
        protected CheckBoxList cblDept;
        protected RadioButtonList rblDept;
        protected ListBox lbDept;
        protected GridView gvStaff;
        protected Literal litInfo;

        protected void Page_Load(object sender, EventArgs e)
        {
            DataTable depts = Table("01,Sales", "02,Support", "03,Research");
            InitWebControl init = new InitWebControl();
            init.InitDropDownList(ddlDept, init.GetListItem(depts, "Id", "Name"));
            init.InitCheckBoxList(cblDept, init.GetListItem(depts, "Id", "Name", false), init.GetListItem(depts.Select("Id = '02'"), "Id", "Name"));
            init.InitRadionButtonList(rblDept, init.GetListItem(depts, "Id", "Name", false), "03");
            // Id is a string column, so the filter compares text: '02' and '03' sort after '01',
            // which leaves Support and Research.
            init.InitListBox(lbDept, init.GetListItem(depts.Select("Id > '01'"), "Id", "Name", false));
            DataTable staff = Table("01,Li", "02,Wang", "03,Zhang", "04,Zhao");
            // Set before DataBind so the bind already uses the second page.
            gvStaff.PageIndex = 1;
            gvStaff.DataSource = staff;
            gvStaff.DataBind();

            List<string> info = new List<string>();
            CheckCard card = new CheckCard();
            foreach (string id in new[] { "11010519491231002X", "110105194912310021" })
            {
                // The left operand of + is evaluated first, so Valid, Age and Xb are read only
                // after Reg_IdentityCard has run on this id.
                info.Add("ID " + id + ": " + card.Reg_IdentityCard(id) + (card.Valid ? ", age " + card.Age + ", " + card.Xb : ""));
            }
            info.Add("checked ids: " + string.Join(",", WebControlExt.getCheckIds(gvStaff, "chk", 2)));
            info.Add("JSON: " + JSONHelper.GetJSON<List<string>>(new List<string> { "Li", "Wang" }));
            info.Add("settings: LogSQL " + BaseSystemInfo.LogSQL + ", DateTimeFormat " + BaseSystemInfo.DateTimeFormat + ", StartupPath " + BaseSystemInfo.StartupPath);
            info.Add("machine: CPU " + BaseSystemInfo.GetCPUSerialNo() + ", disk " + BaseSystemInfo.GetHardDiskInfo() + ", IP " + BaseSystemInfo.GetIPAddress() + ", MAC " + BaseSystemInfo.GetMacAddress());
            // The whole text is HTML-encoded, so angle brackets in any value show as text, and pre
            // keeps the \n breaks.
            litInfo.Text = "<pre>" + HttpUtility.HtmlEncode(string.Join("\n", info)) + "</pre>";
            JsCommon.MessageBox(this, "Loaded " + staff.Rows.Count + " staff.");

            Export export = new Export();
            switch (Request.QueryString["export"])
            {
                case "doc":
                    export.ExportToDoc("staff", gvStaff);
                    break;
                case "xls":
                    export.ExportToExcel("staff", gvStaff);
                    break;
                case "htm":
                    export.ExportTohtml("staff", gvStaff);
                    break;
                case "csv":
                    DataSet data = new DataSet();
                    // This is allowed because staff belongs to no DataSet yet; adding a table that
                    // already belongs to one throws ArgumentException.
                    data.Tables.Add(staff);
                    export.ExportTocsv("staff", data);
                    break;
            }
        }

        /// <summary>
        /// The exports render the grid on its own, outside the form.
        /// </summary>
        public override void VerifyRenderingInServerForm(Control control)
        {
        }

        /// <summary>
        /// Runs for each row the grid creates while binding, including header, pager and footer
        /// rows, so both helpers see every row type.
        /// </summary>
        protected void gvStaff_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            WebControlExt.setGridViewRowNo(gvStaff, e, 0);
            WebControlExt.setGridViewRowColor(e);
        }

        private static DataTable Table(params string[] rows)
        {
            DataTable table = new DataTable("Staff");
            table.Columns.Add("Id");
            table.Columns.Add("Name");
            foreach (string row in rows)
            {
                // Each string gives its values in column order: "01,Sales" becomes Id 01 and Name
                // Sales. A name holding a comma would give three values for two columns and throw.
                table.Rows.Add(row.Split(','));
            }
            return table;
        }
    }
}
