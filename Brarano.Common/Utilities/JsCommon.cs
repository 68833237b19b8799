/*
 * Builds small client-side scripts that show alerts, navigate, reload or close windows, and sends
 * them to the browser. Some methods write straight to the current HTTP response, which puts the
 * script at the current point of the output. Others register the script through
 * ClientScriptManager or ScriptManager, so the page places it during rendering, which also covers
 * partial postbacks. Text arguments pass through HttpUtility.JavaScriptStringEncode before going
 * into single-quoted literals, while the script given to Execute and the eventname of ShowMessage
 * go in as they are. All members are static and rely on HttpContext.Current or on a given page or
 * control.
 */
using System.Text;
using System.Web;
using System.Web.UI;

namespace Brarano.Common.Utilities
{
    /// <summary>
    /// Derives from Page, but every member is static, so callers need no instance.
    /// </summary>
    public sealed class JsCommon : Page
    {
        /// <summary>
        /// 弹出信息窗口
        /// </summary>
        /// <param name="message">提示信息</param>
        public static void alert(string message)
        {
            // Control characters other than tabs and line breaks are removed first.
            // JavaScriptStringEncode then escapes quotes and backslashes, so the message cannot end
            // the string literal.
            message = HttpUtility.JavaScriptStringEncode(DeleUnVisible(message));

            // Written straight into the response, so the script lands at the current point of the
            // output rather than at a place chosen by the page.
            string jsString = "<Script language='JavaScript'>alert('" + message + "');</Script>";
            HttpContext.Current.Response.Write(jsString);
        }

        /// <summary>
        /// 弹出信息窗口
        /// </summary>
        /// <param name="message">提示信息</param>
        public static void MessageBox(Page page, string message)
        {
            message = HttpUtility.JavaScriptStringEncode(DeleUnVisible(message));
            string jsString = "<Script language='JavaScript'>alert('" + message + "');</Script>";
            ClientScriptManager csm = page.ClientScript;
            // Registered under the page's type and the key "Info"; a second registration with the
            // same type and key in one request is ignored, so only the first message shows.
            csm.RegisterClientScriptBlock(page.GetType(), "Info",
                "<script lanuage='javascript'>alert('" + message + "');</script>");
        }

        public static void MessageBox(string message, Control ctl)
        {
            string jsString = "<Script language='JavaScript'>alert('" + HttpUtility.JavaScriptStringEncode(message) + "');</Script>";
            // The last argument is false because jsString already carries its own script tags.
            // Going through ScriptManager lets the alert run after a partial postback as well.
            ScriptManager.RegisterStartupScript(ctl, typeof(UpdatePanel), "", jsString, false);
        }

        public static void Execute(string js, Control ctl)
        {
            // js is inserted without encoding, so it must already be complete, valid script.
            string jsString = "<script type='text/javascript'>" + js + "</script>";
            ScriptManager.RegisterStartupScript(ctl, ctl.GetType(), "", jsString, false);
        }

        public static void MessageBox(string message, Control ctl, string tourl)
        {
            // location.replace swaps out the current history entry, so the Back button does not
            // return to the page that showed the alert.
            string jsString = "<Script language='JavaScript'>alert('" + HttpUtility.JavaScriptStringEncode(message) + "');window.location.replace('" + HttpUtility.JavaScriptStringEncode(tourl) + "')</Script>";
            ScriptManager.RegisterStartupScript(ctl, typeof(UpdatePanel), "", jsString, false);
        }

        public static void ShowMessage(string message, string eventname, Control ctl)
        {
            // After the alert, the script calls loadinndlg() on the parent window, invokes the
            // member named by eventname on its return value, and then calls the parent's cancel();
            // eventname is not encoded.
            string jsString = "<Script language='JavaScript'>alert('" + HttpUtility.JavaScriptStringEncode(message) + "');window.parent.loadinndlg()." + eventname + "();window.parent.cancel();</Script>";
            ScriptManager.RegisterStartupScript(ctl, typeof(UpdatePanel), "", jsString, false);
        }


        /// <summary>
        /// 剥离不可见字符
        /// </summary>
        /// <param name="sourceString"></param>
        /// <returns></returns>
        public static string DeleUnVisible(string sourceString)
        {
            // 131 is only the starting capacity; longer input grows the builder.
            StringBuilder builder = new StringBuilder(131);
            for (int i = 0; i < sourceString.Length; i++)
            {
                int c = sourceString[i];
                // Control characters (codes 0 to 31) are dropped, but for tabs and line breaks.
                // Null input throws.
                if (c >= 32 || c == '\t' || c == '\n' || c == '\r')
                {
                    builder.Append(sourceString[i].ToString());
                }
            }
            return builder.ToString();
        }


        /// <summary>
        /// 弹出信息窗口并且跳转
        /// </summary>
        /// <param name="message">提示信息</param>
        /// <param name="toURL">要跳转的url</param>
        public static void AlertAndRedirect(string message, string toURL)
        {

            string jsString = "<script language=javascript>alert('{0}');window.location.replace('{1}')</script>";
            // The encoded values are format arguments, so braces inside them are not read as
            // placeholders.
            HttpContext.Current.Response.Write(string.Format(jsString, HttpUtility.JavaScriptStringEncode(message), HttpUtility.JavaScriptStringEncode(toURL)));

        }

        public static void AlertAndRedirectTop(string message, string toURL)
        {

            // Works like AlertAndRedirect but navigates the top-level window, leaving any frames
            // behind.
            string jsString = "<script language=javascript>alert('{0}');top.location.replace('{1}')</script>";
            HttpContext.Current.Response.Write(string.Format(jsString, HttpUtility.JavaScriptStringEncode(message), HttpUtility.JavaScriptStringEncode(toURL)));

        }

        /// <summary>
        /// 弹出信息窗口并且返回上一页
        /// </summary>
        /// <param name="message">提示信息</param>
        public static void AlertAndGoHistory(string message)
        {
            // history.go(-1) goes back one page after the alert is closed.
            string jsString = "<script language=javascript>alert('{0}');window.history.go(-1)</script>";
            HttpContext.Current.Response.Write(string.Format(jsString, HttpUtility.JavaScriptStringEncode(message)));
        }


        /// <summary>
        /// 向前返回指定页数
        /// </summary>
        /// <param name="value">负数为返回</param>
        public static void GoHistory(int value)
        {
            string jsString = @"<Script language='JavaScript'>
                     history.go({0});  
                   </Script>";
            // value goes in unquoted as a number; -2 goes back two pages, and a positive value
            // goes forward.
            HttpContext.Current.Response.Write(string.Format(jsString, value));
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public static void CloseWindow()
        {
            string jsString = @"<Script language='JavaScript'>
                     parent.opener=null;window.close();  
                   </Script>";
            // Response.End follows, so nothing the page would write afterwards is sent.
            HttpContext.Current.Response.Write(jsString);
            HttpContext.Current.Response.End();
        }
        /// <summary>
        /// 刷新父窗口并关闭当前窗口
        /// </summary>
        public static void RefreshParent(string url)
        {
            // Needs a window that another window opened: the script navigates window.opener to
            // url, then closes the current window.
            string jsString = @"<Script language='JavaScript'>
                     window.opener.location.href='" + HttpUtility.JavaScriptStringEncode(url) + "';window.close();</Script>";
            HttpContext.Current.Response.Write(jsString);
        }
        /// <summary>
        /// 刷新父窗口
        /// </summary>
        public static void RefreshOpener()
        {
            // Reloads the opener in place, keeping its current URL.
            string jsString = @"<Script language='JavaScript'>
                     opener.location.reload();
                   </Script>";
            HttpContext.Current.Response.Write(jsString);
        }

        /// <summary>
        /// 刷新顶层窗口
        /// </summary>
        public static void RefreshTop()
        {
            string jsString = @"<Script language='JavaScript'>
                     top.location.reload();
                   </Script>";
            HttpContext.Current.Response.Write(jsString);
        }

        /// <summary>
        /// 打开指定大小、位置的窗口
        /// </summary>
        /// <param name="url">目标URL,不支持脚本语言</param>
        /// <param name="width">目标窗口宽度</param>
        /// <param name="heigth">目标窗口高度</param>
        /// <param name="top">目标窗口离桌面上方象素</param>
        /// <param name="left">目标窗口离桌面左方象素</param>
        public static void OpenWebFormSize(string url, int width, int heigth, int top, int left)
        {
            // The empty window name makes each call open a new window. For example, width 800 and
            // heigth 600 give "height=600,width=800,..." in the feature list.
            string jsString = "<Script language='JavaScript'>window.open('" + HttpUtility.JavaScriptStringEncode(url) + "','','height=" + heigth +
                              ",width=" + width + ",top=" + top + ",left=" + left + @",location=no,menubar=no,resizable=yes,scrollbars=yes,status=yes,titlebar=no,toolbar=no,directories=no');</Script>";
            HttpContext.Current.Response.Write(jsString);
        }

        /// <summary>
        /// 控制当前页面
        /// </summary>
        /// <param name="url">目标URL</param>
        public static void JavaScriptLocationHref(string url)
        {
            string jsString = @"<Script language='JavaScript'>
                     window.location.replace('{0}');
                   </Script>";
            // The encoded url fills the {0} placeholder; replace keeps the current page out of the
            // history.
            jsString = string.Format(jsString, HttpUtility.JavaScriptStringEncode(url));
            HttpContext.Current.Response.Write(jsString);
        }
    }
}
