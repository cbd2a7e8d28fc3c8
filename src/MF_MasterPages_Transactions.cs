/*
 * Shows the scheme, the client's folios and holding, and turns a content page's TransactionDetails
 * into a stored order. Content pages fill the controls through BindGroupId, SetSchemeBasicDetails
 * and SetUserAMCTransactionDetails, listen on btnClickedEvent and ddlFolioClickedEvent for the Go
 * button and folio changes, and then call SubmitTransaction. The allocation mode reaches
 * SubmitTransaction through ViewState, and the units and value labels set while filling are the
 * limits it checks against.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web.UI.WebControls;
using FT.GenericBL;
using FT.MutualFundBL;

public class MF_MasterPages_Transactions : System.Web.UI.MasterPage
{
    protected Label lblTitle;
    protected Label lblMessage;
    protected Panel pnlClient;
    protected TextBox txtClientId;
    protected DropDownList ddlGroupId;
    protected Button btnGo;
    protected Label lblSchemeName;
    protected Label lblAMCName;
    protected Label lblNAV;
    protected DropDownList ddlFolio;
    protected Label lblUnits;
    protected Label lblValue;

    public event EventHandler<EventArgs> btnClickedEvent;
    public event EventHandler<EventArgs> ddlFolioClickedEvent;
    public string TransactionType;

    private string MFConString
    {
        // Every database call from this page uses the signed-in user's connection string, also
        // when an admin orders for another client.
        get { return SessionManager.GetLoggedinUser.UserInfo.MFConString; }
    }

    public string PageTitle
    {
        set { lblTitle.Text = Page.Title = value; }
    }

    //An admin orders for the client chosen here; a client for itself
    public string ClientId
    {
        get { return GenericConfigManager.IsAdminUser ? txtClientId.Text : SessionManager.GetLoggedinUser.UserId; }
        set { txtClientId.Text = value; }
    }

    public string GroupId
    {
        get { return GenericConfigManager.IsAdminUser ? ddlGroupId.SelectedValue : SessionManager.GetLoggedinUser.GroupId; }
        set { ddlGroupId.SelectedValue = value; }
    }

    public string FolioNo
    {
        get { return ddlFolio.SelectedValue; }
    }

    public bool EnabledClientId
    {
        set
        {
            txtClientId.Enabled = ddlGroupId.Enabled = btnGo.Enabled = value;
            //Mono renders a disabled drop-down without the attribute
            if (!value) ddlGroupId.Attributes["disabled"] = "disabled";
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Only admins see the client chooser; for everyone else ClientId and GroupId ignore its
        // controls.
        pnlClient.Visible = GenericConfigManager.IsAdminUser;
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        // Re-raised to the content page; with no subscriber nothing happens.
        btnClickedEvent?.Invoke(this, e);
    }

    protected void ddlFolio_SelectedIndexChanged(object sender, EventArgs e)
    {
        ddlFolioClickedEvent?.Invoke(this, e);
    }

    public void BindGroupId()
    {
        ddlGroupId.DataSource = MFManager.Query(MFConString, "select distinct group_id from holding order by 1").ResponseDataset;
        // With no DataValueField each item's value is its text, which is what GroupId reads.
        ddlGroupId.DataTextField = "group_id";
        ddlGroupId.DataBind();
    }

    public void SetErrorMessage(string strMessage, bool bSuccess)
    {
        lblMessage.Text = strMessage;
        lblMessage.ForeColor = bSuccess ? Color.Green : Color.Red;
    }

    public void SetSchemeBasicDetails(DataSet dsScheme)
    {
        DataRow dr = dsScheme.Tables[0].Rows[0];
        lblSchemeName.Text = dr["scheme_name"].ToString();
        lblAMCName.Text = dr["amc_name"].ToString();
        lblNAV.Text = dr["nav"].ToString();
    }

    //Fills the folios and shows the holding of the chosen one; false when nothing is held
    public bool SetUserAMCTransactionDetails(string strUserId, string strGroupId, DataSet dsHolding, string strTransactionMode,
        TransactionDetails objTransactionDetails)
    {
        ddlFolio.DataSource = dsHolding.Tables[0];
        ddlFolio.DataTextField = "folio_no";
        ddlFolio.DataBind();
        // Zeroed first so a client with no holding in the scheme sees 0 units and 0 value.
        lblUnits.Text = lblValue.Text = "0";
        if (objTransactionDetails != null)
            ViewState["AllocationMode"] = objTransactionDetails.AllocationMode;
        if (dsHolding.Tables[1].Rows.Count == 0)
            return false;
        DataRow dr = dsHolding.Tables[1].Rows[0];
        ddlFolio.SelectedValue = dr["folio_no"].ToString();
        lblUnits.Text = dr["units"].ToString();
        lblValue.Text = dr["value"].ToString();
        // A holding row with 0 units still gives false, as nothing can be redeemed.
        return GetRedeemUnits() > 0;
    }

    public void SetOrderDetails(string strAllocationMode, string strFolioNo)
    {
        ViewState["AllocationMode"] = strAllocationMode;
        ddlFolio.Items.Add(strFolioNo);
    }

    public double GetRedeemUnits()
    {
        // The units label filled by SetUserAMCTransactionDetails is the holding limit that rule
        // MF48 checks.
        return Convert.ToDouble(lblUnits.Text);
    }

    //Applies the order rules and stores the order; the messages tell each rule broken
    public GenericResponse SubmitTransaction(TransactionDetails objTransactionDetails, string strFlag)
    {
        objTransactionDetails.UserId = ClientId;
        objTransactionDetails.GroupId = GroupId;
        objTransactionDetails.FolioNo = FolioNo;
        objTransactionDetails.AllocationMode = Convert.ToString(ViewState["AllocationMode"]);
        GenericResponse objGenericResponse = new GenericResponse();
        // Example: 0 units and 0 amount add MF47 unless CloseAccount is "Y".
        if (objTransactionDetails.CloseAccount != "Y" && objTransactionDetails.Units <= 0 && objTransactionDetails.Amount <= 0)
            objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
        // Only the exact setting OFF turns the holding rules off; a missing setting keeps them on.
        bool bHoldingValidation = MFConfigManager.MF_HOLDING_VALIDATION != "OFF";
        // Example: 101 units against a label of 100 add MF48; each rule is checked on its own, so
        // one order can collect several messages.
        if (bHoldingValidation && objTransactionDetails.Units > GetRedeemUnits())
            objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF48"));
        if (bHoldingValidation && objTransactionDetails.Amount > Convert.ToDouble(lblValue.Text))
            objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF49"));
        // Any message stops the save; otherwise the caller gets Save's response, whose status and
        // messages come from the database call.
        return objGenericResponse.Messages.Count > 0 ? objGenericResponse : objTransactionDetails.Save(MFConString);
    }
}
