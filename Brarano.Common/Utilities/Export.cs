/*
 * Sends page content to the browser as a file download. Three methods render a server control to
 * HTML and return it under a .doc, .xls or .htm name with a matching content type. ExportTocsv
 * turns a DataSet into comma-separated text through ExportCSV. Each method sends headers, writes
 * the body and then calls Response.End, so it must run inside a request, and nothing the page
 * would render afterwards is sent. The file name is URL-encoded as UTF-8 for the
 * Content-Disposition header, while the body encoding differs per method.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data;
using System.IO;
using System.Text;


namespace Brarano.Common.Utilities
{
    /// <summary>
    /// 导出类
    /// </summary>
    public class Export
    {
        /// <summary>
        /// 导出为doc(word2003兼容性好)
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="control"></param>
        public void ExportToDoc(string FileName, Control control)
        {
            // URL-encoding keeps non-ASCII file names intact inside the header; the extension is
            // appended after encoding.
            string encodedFileName = HttpUtility.UrlEncode(FileName, System.Text.Encoding.UTF8);
            // Clearing first drops anything already buffered, so the download holds only the
            // rendered control.
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.Buffer = true;
            HttpContext.Current.Response.Charset = "GB2312";
            // The body is encoded as GB2312 to match the charset announced in the header.
            HttpContext.Current.Response.ContentEncoding = System.Text.Encoding.GetEncoding("GB2312");
            HttpContext.Current.Response.AppendHeader("Content-Disposition", "attachment;filename=" + encodedFileName + ".doc");
            HttpContext.Current.Response.ContentType = "application/ms-word";
            control.EnableViewState = false;
            //创建stringWriter实例并写入控件
            StringWriter tw = new StringWriter();
            //创建htmlTextWriter实例并写入控件

            HtmlTextWriter hw = new HtmlTextWriter(tw);
            //写入控件
            control.RenderControl(hw);
            //输出写入的数据
            HttpContext.Current.Response.Write(tw.ToString());

            // Response.End stops the request here, so page code after a call to this method does
            // not run.
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// 导出为xls(word2003兼容性差)
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="control"></param>
        public void ExportToExcel(string FileName, Control control)
        {
            // Unlike ExportToDoc, this method does not clear the response first, and the body is
            // UTF-8.
            string encodedFileName = HttpUtility.UrlEncode(FileName, System.Text.Encoding.UTF8);
            //输出HTTP头
            HttpContext.Current.Response.AppendHeader("Content-Disposition", "attachment;filename=" + encodedFileName + ".xls");
            // UTF-8 here agrees with the meta tag written ahead of the markup, which tells the
            // opening program how to read the HTML body.
            HttpContext.Current.Response.Charset = "UTF-8";
            HttpContext.Current.Response.ContentEncoding = System.Text.Encoding.UTF8;
            HttpContext.Current.Response.ContentType = "application/ms-excel";

            //不将页面视图存储到Session
            control.Page.EnableViewState = false;

            //创建StringWriter实例并写入控件
            StringWriter tw = new StringWriter();

            //创建HtmlTextWriter实例并写入控件
            HtmlTextWriter hw = new HtmlTextWriter(tw);

            //写入控件
            control.RenderControl(hw);

            //指定字符集
            HttpContext.Current.Response.Write("<meta http-equiv=Content-Type content=\"text/html; charset=UTF-8\">");

            //输出写入的数据
            HttpContext.Current.Response.Write(tw.ToString().Trim());

            HttpContext.Current.Response.End();
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// 导出为网页(带图片)
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="control"></param>
        public void ExportTohtml(string FileName, Control control)
        {
            // The output is cleared and buffered, and the body is GB2312, as in ExportToDoc.
            HttpContext.Current.Response.Clear();
            //启用缓存
            HttpContext.Current.Response.Buffer = true;

            string encodedFileName = HttpUtility.UrlEncode(FileName, System.Text.Encoding.UTF8);
            //指定字符集
            HttpContext.Current.Response.Charset = "GB2312";
            HttpContext.Current.Response.ContentEncoding = System.Text.Encoding.GetEncoding("GB2312");

            //输出HTTP头
            HttpContext.Current.Response.AppendHeader("Content-Disposition", "attachment;filename=" + encodedFileName + ".htm");
            HttpContext.Current.Response.ContentType = "application/ms-html";

            //不将页面视图存储到Session
            control.EnableViewState = false;

            //创建StringWriter实例并写入控件
            StringWriter tw = new StringWriter();

            //创建HtmlTextWriter实例并写入控件
            HtmlTextWriter hw = new HtmlTextWriter(tw);

            StringWriter ow = new StringWriter();

            HtmlTextWriter how = new HtmlTextWriter(ow);

            HttpContext.Current.Response.Output.Write(ow.ToString());
            // Flush sends the headers at this point, so none can be changed after this line.
            HttpContext.Current.Response.Flush();

            //写入控件
            control.RenderControl(hw);

            //输出写入的数据
            HttpContext.Current.Response.Write(tw.ToString());

            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// 导出到csv(不带图片)
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="ds"></param>
        public void ExportTocsv(string FileName, DataSet ds)
        {
            string encodedFileName = HttpUtility.UrlEncode(FileName, System.Text.Encoding.UTF8);
            // The whole CSV text is built before any header is written.
            string content = ExportCSV(ds);

            System.String attachment = System.String.Format(
           "attachment;filename={0}",
           encodedFileName + ".csv");
            // No content type or charset is set here, so the response defaults apply.
            HttpContext.Current.Response.AppendHeader
           ("Content-disposition", attachment);
            HttpContext.Current.Response.Write(content);
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// Builds one block per table: the table name on a line, the column names each followed by
        /// a comma, one line per row, then a blank line. A table T with columns A and B and one row
        /// 1, 2 gives "T\nA,B,\n1,2,\n\n".
        /// </summary>
        public static string ExportCSV(DataSet ds)
        {
            string content = "";
            // A DataSet with no tables yields an empty string; a null DataSet throws.
            foreach (DataTable dt in ds.Tables)
            {
                content = content + dt.TableName + "\n";
                foreach (DataColumn dc in dt.Columns)
                {
                    content = content + dc.ColumnName + ",";
                }
                content = content + "\n";
                foreach (DataRow dr in dt.Rows)
                {
                    foreach (DataColumn dc in dt.Columns)
                    {
                        // Values are written unquoted, as ToString gives them; DBNull yields an
                        // empty field.
                        content = content + dr[dc].ToString() + ",";
                    }
                    content = content + "\n";
                }
                content = content + "\n";
            }
            return content;
        }
    }
}
