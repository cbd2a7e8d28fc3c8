/*
 * Guards pages, writes the error log and reads the query string for the web layer. BasePage checks
 * the session user that SessionManager keeps, and MFManager.Query sends its failures to ErrorLog.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using FT.GenericBL;

namespace FT
{
    public class BasePage : System.Web.UI.Page
    {
        //Sends a visitor who is not signed in to the sign-in page
        protected override void OnInit(EventArgs e)
        {
            if (SessionManager.GetLoggedinUser == null)
                Response.Redirect("~/stubs/SignIn.aspx?ReturnUrl=" + Server.UrlEncode(Request.RawUrl));
            base.OnInit(e);
        }
    }

    public static class ErrorLog
    {
        public static void WriteLog(string strPage, string strMethod, string strText)
        {
            File.AppendAllText(HttpContext.Current.Server.MapPath("~/App_Data/Error.log"),
                DateTime.Now + " " + strPage + " " + strMethod + ": " + strText + Environment.NewLine);
        }
    }

    public static class RequestManager
    {
        public static NameValueCollection GetNameValueCollection()
        {
            NameValueCollection nvc = HttpContext.Current.Request.QueryString;
            // Callers get null, not an empty collection, when the URL has no query string.
            return nvc.Count > 0 ? nvc : null;
        }
    }
}
