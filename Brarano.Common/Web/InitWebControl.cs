/*
 * Fills ASP.NET list controls (drop-down, check box list, radio button list, list box) from lists
 * of ListItem. It also builds those lists from a DataTable or a DataRow array by reading a value
 * column and a text column. Each Init method clears the control's items first, so calling it again
 * replaces the items rather than appending to them. The GetListItem overloads produce the input
 * those methods take. WebControlExt adds GridView helpers: two act on the GridViewRowEventArgs of
 * a row event to number rows across pages and highlight rows on hover, and one gathers a column's
 * text from the rows whose check box is ticked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Brarano.Common.Web
{
    /// <Description> 服务器端控件之间的事件调用</Description>
    public class InitWebControl
    {
        #region DropDownList的初始化方法

        /// <summary>
        /// 初始化多个对象值
        /// </summary>
        public void InitDropDownList(DropDownList ddl, List<ListItem> items)
        {
            // Clearing first makes repeated calls replace the list. The placeholder sits at index
            // 0 with an empty value, so a selected value of "" means nothing was chosen.
            ddl.Items.Clear();
            ddl.Items.Add(new ListItem("请选择", ""));
            foreach (var item in items)
            {
                ddl.Items.Add(item);
            }
        }


        #endregion

        #region CheckBoxList的初始化方法
        /// <summary>
        /// 初始化多个对象值
        /// </summary>
        public void InitCheckBoxList(CheckBoxList chklist, List<ListItem> items)
        {
            chklist.Items.Clear();
            foreach (var item in items)
            {
                // The same ListItem objects the caller passed are styled and added, so the
                // caller's items also get the pointer cursor.
                item.Attributes.CssStyle.Add("cursor", "pointer");
                chklist.Items.Add(item);
            }
        }

        /// <summary>
        /// 初始化多个选中项
        /// </summary>
        public void InitCheckBoxList(CheckBoxList chklist, List<ListItem> items, List<ListItem> itemselect)
        {
            chklist.Items.Clear();
            foreach (var item in items)
            {
                chklist.Items.Add(item);
                // Each item is compared by Value against every entry of itemselect, so n items and
                // m selections take n*m comparisons. Duplicate selections just set Selected again.
                // Unlike InitCheckBoxLists, itemselect must not be null here.
                foreach (var itemslect in itemselect)
                {
                    if (item.Value == itemslect.Value)
                    {
                        item.Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// 初始化单个选中项
        /// </summary>
        public void InitCheckBoxLists(CheckBoxList chklist, List<ListItem> items, List<ListItem> itemselect)
        {
            chklist.Items.Clear();
            foreach (var item in items)
            {
                chklist.Items.Add(item);
                // A null itemselect is allowed, and then the items are added with none marked
                // selected.
                if (itemselect != null)
                {
                    foreach (var itemslect in itemselect)
                    {
                        if (item.Value == itemslect.Value)
                        {
                            item.Selected = true;
                        }
                    }
                }
            }
        }

        #endregion

        #region RadioButtonList的初始化方法

        /// <summary>
        /// 初始化多个对象值
        /// </summary>
        public void InitRadionButtonList(RadioButtonList radlist, List<ListItem> items)
        {
            radlist.Items.Clear();
            foreach (var item in items)
            {
                radlist.Items.Add(item);
            }
        }

        /// <summary>
        /// 初始化某个对象值
        /// </summary>
        public void InitRadionButtonList(RadioButtonList radlist, List<ListItem> items, string fzr)
        {
            radlist.Items.Clear();
            foreach (var item in items)
            {
                radlist.Items.Add(item);
                // This is an exact, case-sensitive string comparison. Every item whose value
                // equals fzr gets Selected set.
                if (item.Value == fzr)
                {
                    item.Selected = true;
                }
            }
        }
        #endregion

        #region ListBox的初始化方法

        /// <summary>
        /// 给ListBox控件赋值
        /// </summary>
        public void InitListBox(ListBox libox, List<ListItem> items)
        {
            libox.Items.Clear();
            foreach (var item in items)
            {
                libox.Items.Add(item);
            }
        }

        #endregion

        #region 下拉控件项：List<Item>

        /// <summary>
        /// Builds one item per row. Value comes from column fvalue and Text is "value - text", so
        /// value "01" and text "Sales" give "01 - Sales". Columns are looked up by name, so a
        /// missing column throws. A DBNull cell becomes an empty string through ToString.
        /// </summary>
        public List<System.Web.UI.WebControls.ListItem> GetListItem(DataTable dt, string fvalue, string ftext)
        {
            List<System.Web.UI.WebControls.ListItem> myitems = new List<System.Web.UI.WebControls.ListItem>();
            System.Web.UI.WebControls.ListItem itm;
            foreach (DataRow dr in dt.Rows)
            {
                itm = new System.Web.UI.WebControls.ListItem();
                itm.Value = dr[fvalue].ToString();
                itm.Text = dr[fvalue].ToString() + " - " + dr[ftext].ToString();
                myitems.Add(itm);
            }
            return myitems;
        }

        /// <summary>
        /// issepar chooses between the "value - text" form and the text alone. Unlike the first
        /// overload, this one also adds a pointer cursor style to each item.
        /// </summary>
        public List<System.Web.UI.WebControls.ListItem> GetListItem(DataTable dt, string fvalue, string ftext, bool issepar)
        {
            List<System.Web.UI.WebControls.ListItem> myitems = new List<System.Web.UI.WebControls.ListItem>();
            System.Web.UI.WebControls.ListItem itm;
            foreach (DataRow dr in dt.Rows)
            {
                itm = new System.Web.UI.WebControls.ListItem();
                itm.Value = dr[fvalue].ToString();
                if (issepar == true)
                {
                    itm.Text = dr[fvalue].ToString() + " - " + dr[ftext].ToString();
                }
                else
                {
                    itm.Text = dr[ftext].ToString();
                }
                itm.Attributes.CssStyle.Add("cursor", "pointer");
                myitems.Add(itm);
            }
            return myitems;
        }

        /// <summary>
        /// Same as the DataTable version, but over an already chosen set of rows, such as the
        /// result of DataTable.Select.
        /// </summary>
        public List<System.Web.UI.WebControls.ListItem> GetListItem(DataRow[] rows, string fvalue, string ftext)
        {
            List<System.Web.UI.WebControls.ListItem> myitems = new List<System.Web.UI.WebControls.ListItem>();
            System.Web.UI.WebControls.ListItem itm;
            foreach (DataRow dr in rows)
            {
                itm = new System.Web.UI.WebControls.ListItem();
                itm.Value = dr[fvalue].ToString();
                itm.Text = dr[fvalue].ToString() + " - " + dr[ftext].ToString();
                myitems.Add(itm);
            }
            return myitems;
        }

        /// <summary>
        /// Row-array counterpart of the issepar overload. It does not add the cursor style.
        /// </summary>
        public List<System.Web.UI.WebControls.ListItem> GetListItem(DataRow[] rows, string fvalue, string ftext, bool issepar)
        {
            List<System.Web.UI.WebControls.ListItem> myitems = new List<System.Web.UI.WebControls.ListItem>();

            System.Web.UI.WebControls.ListItem itm;
            foreach (DataRow dr in rows)
            {
                itm = new System.Web.UI.WebControls.ListItem();
                itm.Value = dr[fvalue].ToString();
                if (issepar == true)
                {
                    itm.Text = dr[fvalue].ToString() + " - " + dr[ftext].ToString();
                }
                else
                {
                    itm.Text = dr[ftext].ToString();
                }
                myitems.Add(itm);
            }
            return myitems;
        }

        #endregion
    }

    /// <Description> IU层扩展方法，cs页面代理层调用 单独成manager</Description>
    public static class WebControlExt
    {
        #region GridView 为基础的列表设置
        /// <summary>
        /// 自动索引函数
        /// </summary>
        public static void setGridViewRowNo(System.Web.UI.WebControls.GridView gdv, GridViewRowEventArgs e, int cellind)
        {

            // RowIndex is -1 for header and footer rows, so only data rows get a number. On the
            // first page the number is simply RowIndex + 1.
            if (gdv.PageIndex == 0)
            {
                if (e.Row.RowIndex != -1)
                {
                    e.Row.Cells[cellind].Text = Convert.ToString(e.Row.RowIndex + 1);
                }
            }
            else
            {
                // RowIndex restarts at 0 on every page, so earlier pages are added as an offset.
                // With PageSize 10 on PageIndex 2, icount is 20 and the first data row shows 21.
                int icount = gdv.PageIndex * gdv.PageSize;
                if (e.Row.RowIndex != -1)
                {
                    e.Row.Cells[cellind].Text = Convert.ToString(e.Row.RowIndex + icount + 1);
                }

            }
        }

        /// <summary>
        /// 鼠标经过变色函数
        /// </summary>
        public static void setGridViewRowColor(GridViewRowEventArgs e)
        {
            // On mouseover the script saves the row's current background in an undeclared script
            // variable c, which all rows share. Mouseout then restores it, so rows with
            // alternating colours get their own colour back.
            e.Row.Attributes.Add("onmouseover", "c=this.style.backgroundColor;this.style.backgroundColor='#F8F8FF';this.style.cursor='default'");
            e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=c;this.style.cursor='default'");
        }

        /// <summary>
        /// 判断Checkbox是否选中,获取列表iIndex列数据线性表
        /// </summary>
        public static List<string> getCheckIds(System.Web.UI.WebControls.GridView gv, string checkboxid, int iIndex)
        {
            List<string> myslist = new List<string>();
            System.Web.UI.WebControls.CheckBox ckb;
            String strid;
            foreach (GridViewRow dr in gv.Rows)
            {
                // The check box is looked up only in the second cell (index 1), so the column
                // holding it must be the second column.
                ckb = (CheckBox)dr.Cells[1].FindControl(checkboxid);
                if (ckb.Checked == true)
                {
                    // Values come back in grid row order. Only rows of the page currently bound to
                    // the grid are in gv.Rows.
                    strid = dr.Cells[iIndex].Text;
                    myslist.Add(strid);
                }
            }
            return myslist;
        }

        #endregion

    }

}
