<%@ Page Language="C#" Inherits="FT.BasePage" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="FT.GenericBL" %>
<%@ Import Namespace="FT.MutualFundBL" %>
<html>
<body>
<h2>Schemes</h2>
<% foreach (DataRow dr in MFManager.GetSchemes(SessionManager.GetLoggedinUser.UserInfo.MFConString).ResponseDataset.Tables[0].Rows) { %>
<p><a href="frmRedeemTransaction.aspx?SchemeCode=<%: dr["scheme_code"] %>&amp;AMCCode=<%: dr["amc_code"] %>">Redeem <%: dr["scheme_name"] %></a> (<%: dr["amc_name"] %>)</p>
<% } %>
</body>
</html>
