/*
 * Carries query results, the signed-in user and message texts between the pages and the data
 * layer. The user lives in the session under one key, which the pages and GenericConfigManager
 * read through SessionManager, and MsgManager maps message codes to texts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;

namespace FT.GenericBL
{
    public class GenericResponse
    {
        /// <summary>
        /// False unless MFManager.Query finished without an exception.
        /// </summary>
        public bool ResponseStatus;
        public DataSet ResponseDataset = new DataSet();
        public List<string> Messages = new List<string>();
    }

    public class UserInfo
    {
        public string MFConString;
    }

    public class LoggedinUser
    {
        public string UserId;
        public string GroupId;
        public string XPlazaGroupId;
        public bool IsAdmin;
        public UserInfo UserInfo = new UserInfo();
    }

    public static class SessionManager
    {
        public static LoggedinUser GetLoggedinUser
        {
            // The session gives null for this key when nobody has signed in, which is what
            // BasePage tests.
            get { return (LoggedinUser)HttpContext.Current.Session["LoggedinUser"]; }
            set { HttpContext.Current.Session["LoggedinUser"] = value; }
        }
    }

    public static class GenericConfigManager
    {
        public static bool IsAdminUser
        {
            get { return SessionManager.GetLoggedinUser.IsAdmin; }
        }
    }

    public static class MsgManager
    {
        //Messages.txt holds one CODE=text line a message
        public static string GetMsgCodeValue(string strCode)
        {
            foreach (string strLine in File.ReadAllLines(HttpContext.Current.Server.MapPath("~/App_Data/Messages.txt")))
            {
                // Matching on the code plus "=" keeps code MF4 from taking the line of MF47; the
                // first matching line wins.
                if (strLine.StartsWith(strCode + "="))
                    return strLine.Substring(strCode.Length + 1);
            }
            // An unknown code comes back unchanged as its own text.
            return strCode;
        }
    }
}
