<%@ Page Language="C#" MasterPageFile="~/MF/MasterPages/Transactions.master" Src="frmRedeemTransaction.aspx.cs" Inherits="MF_frmRedeemTransaction" %>
<%@ Register TagPrefix="ft" Namespace="FTWebControl" Assembly="FT" %>
<asp:Content ContentPlaceHolderID="cphMain" runat="server">
<style type="text/css">div[id$=divConfirm] { display: none; }</style>
<script type="text/javascript">
    // Opens the box of the option chosen
    function SetRedeemBoxes() {
        document.getElementById('<%= txtUnitsRedeemed.ClientID %>').disabled = !document.getElementById('<%= rUnitsToBeRedeemed.ClientID %>').checked;
        document.getElementById('<%= txtAmountRedeemed.ClientID %>').disabled = !document.getElementById('<%= rAmountToBeRedeemed.ClientID %>').checked;
    }
</script>
<p><ft:FTWebLiteral ID="lblAMC" runat="server" Text="Redeem from this folio:" /></p>
<p><input type="radio" id="rRedeemAllUnit" name="rRedeem" runat="server" onclick="SetRedeemBoxes()" /> All units</p>
<p><input type="radio" id="rUnitsToBeRedeemed" name="rRedeem" runat="server" onclick="SetRedeemBoxes()" />
    <ft:FTWebLiteral ID="FTWebLiteral1" runat="server" Text="Units" /> <input type="text" id="txtUnitsRedeemed" runat="server" />
    <ft:FTWebRequiredFieldValidator ID="rfvUnits" runat="server" ControlToValidate="txtUnitsRedeemed" Enabled="false" ErrorMessage="Enter the units" /></p>
<p><input type="radio" id="rAmountToBeRedeemed" name="rRedeem" runat="server" onclick="SetRedeemBoxes()" />
    <ft:FTWebLiteral ID="FTWebLiteral2" runat="server" Text="Amount" /> <input type="text" id="txtAmountRedeemed" runat="server" />
    <ft:FTWebRequiredFieldValidator ID="rfvAmount" runat="server" ControlToValidate="txtAmountRedeemed" Enabled="false" ErrorMessage="Enter the amount" />
    <ft:FTWebRegularExpressionValidator ID="revAmount" runat="server" ControlToValidate="txtAmountRedeemed" ValidationExpression="\d+(\.\d+)?" ErrorMessage="Enter a number" /></p>
<p><asp:CheckBox ID="chkTC" runat="server" Text="I accept the terms and conditions" /><asp:CustomValidator ID="cvRedeem" runat="server" /></p>
<div id="divSubmit" runat="server">
    <ft:FTWebButton ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
    <ft:FTWebButton ID="btnBack" runat="server" Text="Back" OnClick="btnBack_Click" CausesValidation="false" />
</div>
<div id="divConfirm" runat="server">
    <ft:FTWebButton ID="btnConfirm" runat="server" Text="Confirm" OnClick="btnConfirm_Click" />
    <ft:FTWebButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" CausesValidation="false" />
</div>
<input type="hidden" id="hidSchemeCode" runat="server" />
<input type="hidden" id="hidAMCCode" runat="server" />
<input type="hidden" id="hidTransactionMode" runat="server" />
<input type="hidden" id="hidTransactionNo" runat="server" />
</asp:Content>
