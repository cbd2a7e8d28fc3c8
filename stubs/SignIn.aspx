<%@ Page Language="C#" %>
<%-- Sign-in stand-in: no password; it puts the session's user in place, as the site's sign-in would, and goes back to the page asked for. --%>
<%@ Import Namespace="FT.GenericBL" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (string.IsNullOrEmpty(Request["UserId"]))
            return;
        LoggedinUser objUser = new LoggedinUser();
        objUser.UserId = Request["UserId"];
        objUser.GroupId = objUser.XPlazaGroupId = Request["GroupId"];
        objUser.IsAdmin = Request["Admin"] == "1";
        objUser.UserInfo.MFConString = System.Configuration.ConfigurationManager.ConnectionStrings["MF"].ConnectionString;
        SessionManager.GetLoggedinUser = objUser;
        Response.Redirect(string.IsNullOrEmpty(Request["ReturnUrl"]) ? "~/MF/frmSchemeLookup.aspx" : Request["ReturnUrl"]);
    }
</script>
<html>
<body>
<form method="get">
    User <input name="UserId" /> Group <input name="GroupId" /> <label><input type="checkbox" name="Admin" value="1" /> Admin</label>
    <input type="hidden" name="ReturnUrl" value="<%: Request["ReturnUrl"] %>" />
    <input type="submit" value="Sign in" />
</form>
</body>
</html>
