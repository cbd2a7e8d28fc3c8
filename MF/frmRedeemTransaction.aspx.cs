/*
 * Runs the mutual fund redemption order page. On first load it reads the request parameters and
 * takes one of two paths: a new order for a given scheme and AMC, or a change to a saved
 * transaction found by its number. Either path fills the master page with scheme, folio and
 * holding details. Scheme and AMC codes are kept in hidden fields, so the master page's client and
 * folio events can rebind holdings on postback. Submitting takes two steps: Submit locks the
 * inputs and shows the confirm panel, then Confirm builds a TransactionDetails from the chosen
 * redeem option and sends it through the master page; Cancel or a failed send unlocks the inputs
 * again.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections.Specialized;
using System.Text;
using FT;
using FTWebControl;
using FT.GenericBL;
using FT.MutualFundBL;

public class MF_frmRedeemTransaction : BasePage, IRequiresSessionState
{
    protected HtmlInputRadioButton rRedeemAllUnit;
    protected FTWebLiteral lblAMC;
    protected HtmlInputRadioButton rUnitsToBeRedeemed;
    protected FTWebLiteral FTWebLiteral1;
    protected HtmlInputText txtUnitsRedeemed;
    protected HtmlInputRadioButton rAmountToBeRedeemed;
    protected FTWebLiteral FTWebLiteral2;
    protected HtmlInputText txtAmountRedeemed;
    protected CheckBox chkTC;
    protected HtmlInputHidden hidSchemeCode;
    protected HtmlInputHidden hidAMCCode;
    protected HtmlInputHidden hidTransactionMode;
    protected HtmlInputHidden hidTransactionNo;
    protected FTWebButton btnSubmit;
    protected FTWebButton btnBack;
    protected HtmlGenericControl divSubmit;
    protected FTWebButton btnConfirm;
    protected FTWebButton btnCancel;
    protected HtmlGenericControl divConfirm;
    protected FTWebRequiredFieldValidator rfvAmount;
    protected FTWebRequiredFieldValidator rfvUnits;
    protected FTWebRegularExpressionValidator revAmount;
    protected CustomValidator cvRedeem;

    /// <summary>
    /// Filled only during the first load in Page_Load; each request gets a new page instance, so it
    /// is empty on postbacks and handlers read the hidden fields instead.
    /// </summary>
    private NameValueCollection nvcCollection;

	#region "Property Pages"
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }
    protected new ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)this.Context.ApplicationInstance; }
    }
    /// <summary>
    /// Casts the page's master, so this page only works under MF_MasterPages_Transactions; any
    /// other master throws InvalidCastException on first use.
    /// </summary>
    public new MF_MasterPages_Transactions Master
    {
        get { return (MF_MasterPages_Transactions)base.Master; }
    }
	#endregion

	#region "Page Methods"
    protected void Page_Load(object sender, System.EventArgs e)
    {
        try
        {
            // Subscribed on every request, postbacks included, because each request builds a new
            // page instance; without this the master's button and folio events would not reach
            // this page.
            Master.btnClickedEvent += new EventHandler<EventArgs>(Master_btnClickedEvent);
            Master.ddlFolioClickedEvent += new EventHandler<EventArgs>(Master_ddlFolioClickedEvent);
            // The same "R" code is passed to GetSchemeDetails, TransactionDetails and the
            // submitted order below.
            Master.TransactionType = "R";
            Master.PageTitle = "Mutual Fund - Place Order Redeem";
            if (!Page.IsPostBack)
            {
                // A null collection skips all binding and shows the MF38 message.
                nvcCollection = RequestManager.GetNameValueCollection();
                if (nvcCollection != null)
                {
                    Master.BindGroupId();
                    string strSchemeCode = string.Empty;
                    string strAMCCode = string.Empty;
                    string strUserID = string.Empty;
                    string strGroupID = string.Empty;
                    string strFolioNo = string.Empty;

                    // Scheme and AMC codes together mean a new order; without them a
                    // TransactionMode parameter is needed, and if neither is present nothing is
                    // bound and no message is shown.
                    if (!string.IsNullOrEmpty(nvcCollection["SchemeCode"]) && !string.IsNullOrEmpty(nvcCollection["AMCCode"]))
                    {
                        strSchemeCode = nvcCollection["SchemeCode"];
                        strAMCCode = nvcCollection["AMCCode"];
                        hidSchemeCode.Value = strSchemeCode;
                        hidAMCCode.Value = strAMCCode;
                        //Bind Scheme related details
                        SetSchemeDetails(strSchemeCode);
                        if (strSchemeCode.Length > 0 && strAMCCode.Length > 0)
                        {
                            //Bind User Selected Folio
                            if (!string.IsNullOrEmpty(nvcCollection["ClientId"]) && !string.IsNullOrEmpty(nvcCollection["GroupId"]))
                            {
                                strUserID = nvcCollection["ClientId"];
                                strGroupID = nvcCollection["GroupId"];
                                // FolioNo is not checked, so it may be null or empty when passed
                                // on to the holdings lookup.
                                strFolioNo = nvcCollection["FolioNo"];
                                //Bind User Folio Details
                                SetUserFolioDetails(strUserID, strGroupID, strSchemeCode, strAMCCode);
                                //Bind User Transction Details
                                SetUserAMCTransactionDetails(strUserID, strGroupID, strSchemeCode, strAMCCode, strFolioNo,
                                    ((int)MFConstants.TRANSACTION_MODE.NEW).ToString(), null);
                                // Admins get the master's client and group set to the requested
                                // ones; for every user the client selection is then locked so the
                                // order stays tied to this client.
                                if (GenericConfigManager.IsAdminUser)
                                {
                                    Master.ClientId = strUserID;
                                    Master.GroupId = strGroupID;
                                }
                                Master.EnabledClientId = false;
                            }
                            else if (!GenericConfigManager.IsAdminUser)
                            {
                                strUserID = SessionManager.GetLoggedinUser.UserId;
                                strGroupID = SessionManager.GetLoggedinUser.GroupId;
                                //Bind User Folio Details
                                SetUserFolioDetails(strUserID, strGroupID, strSchemeCode, strAMCCode);
                                //Bind User Transction Details
                                SetUserAMCTransactionDetails(strUserID, strGroupID, strSchemeCode, strAMCCode, Master.FolioNo,
                                    ((int)MFConstants.TRANSACTION_MODE.NEW).ToString(), null);
                            }
                        }
                        else
                        {
                            Master.SetErrorMessage(MsgManager.GetMsgCodeValue("MF19"), false);
                        }
                    }
                    else if(!string.IsNullOrEmpty(nvcCollection["TransactionMode"]))
                    {
                        // Any mode is stored, but only MODIFY with a non-empty TransactionNo goes
                        // on to load and bind a saved transaction.
                        hidTransactionMode.Value = nvcCollection["TransactionMode"];
                        if (!string.IsNullOrEmpty(nvcCollection["TransactionNo"]))
                        {
                            if (hidTransactionMode.Value == ((int)MFConstants.TRANSACTION_MODE.MODIFY).ToString())
                            {
                                string strTransactionNo = nvcCollection["TransactionNo"];
                                if (strTransactionNo.Length > 0)
                                {
                                    // Kept in a hidden field so btnConfirm_Click can send it as
                                    // TransactionSeqNo on the later postback.
                                    hidTransactionNo.Value = strTransactionNo;
                                    // Loads the saved redemption; its scheme, AMC, client, group
                                    // and folio then drive all binding in place of request
                                    // parameters.
                                    TransactionDetails objTransactionDetails =
                                        new TransactionDetails(strTransactionNo, "R",
                                            SessionManager.GetLoggedinUser.UserInfo.MFConString);
                                    strSchemeCode = objTransactionDetails.SchemeCode;
                                    hidSchemeCode.Value = strSchemeCode;
                                    hidAMCCode.Value = objTransactionDetails.AMCCode;

                                    if (GenericConfigManager.IsAdminUser)
                                    {
                                        Master.ClientId = objTransactionDetails.UserId;
                                        Master.GroupId = objTransactionDetails.GroupId;
                                    }
                                    Master.EnabledClientId = false;

                                    if (strSchemeCode.Length > 0)
                                    {
                                        //Bind Scheme related details
                                        SetSchemeDetails(strSchemeCode);
                                        //Bind User Folio Details
                                        SetUserFolioDetails(objTransactionDetails.UserId, objTransactionDetails.GroupId, strSchemeCode, objTransactionDetails.AMCCode);
                                        //Bind User Transction Details
                                        SetUserAMCTransactionDetails(objTransactionDetails.UserId, objTransactionDetails.GroupId, strSchemeCode, objTransactionDetails.AMCCode, objTransactionDetails.FolioNo,
                                            ((int)MFConstants.TRANSACTION_MODE.MODIFY).ToString(), objTransactionDetails);
                                    }
                                    else
                                    {
                                        Master.SetErrorMessage(MsgManager.GetMsgCodeValue("MF19"), false);
                                    }
                                }
                                else
                                {
                                    Master.SetErrorMessage(MsgManager.GetMsgCodeValue("MF37"), false);
                                }
                            }
                        }
                    }
                }
                else
                {
                    Master.SetErrorMessage(MsgManager.GetMsgCodeValue("MF38"), false);
                }
            }
        }
        catch (Exception exc)
        {
            ErrorLog.WriteLog("frmRedeemTransaction.aspx", "Page_Load", exc.ToString());
            Master.SetErrorMessage(MsgManager.GetMsgCodeValue("MF45"), false);
        }
    }

    void Master_btnClickedEvent(object sender, EventArgs e)
    {
        // Uses the hidden scheme and AMC codes, since the request collection is only read on first
        // load; mode is always NEW with no details, so the radio buttons reset to redeem-all.
        SetUserFolioDetails(Master.ClientId, Master.GroupId, hidSchemeCode.Value, hidAMCCode.Value);
        SetUserAMCTransactionDetails(Master.ClientId, Master.GroupId, hidSchemeCode.Value, hidAMCCode.Value, Master.FolioNo,
                                    ((int)MFConstants.TRANSACTION_MODE.NEW).ToString(), null);
    }

    void Master_ddlFolioClickedEvent(object sender, EventArgs e)
    {
        // A folio change reloads holdings for the newly selected folio, again in NEW mode.
        SetUserAMCTransactionDetails(Master.ClientId, Master.GroupId, hidSchemeCode.Value, hidAMCCode.Value, Master.FolioNo,
                                    ((int)MFConstants.TRANSACTION_MODE.NEW).ToString(), null);
    }

    private void SetSchemeDetails(string strSchemeCode)
    {
        // Binds the master's scheme details only when the call succeeds and returns at least one
        // table; otherwise the master is left as it was.
        GenericResponse objGenericResponse = MFManager.GetSchemeDetails(1, strSchemeCode, "R", 
            SessionManager.GetLoggedinUser.UserInfo.MFConString, SessionManager.GetLoggedinUser.XPlazaGroupId);
        if (objGenericResponse.ResponseStatus && objGenericResponse.ResponseDataset.Tables.Count > 0)
        {
            Master.SetSchemeBasicDetails(objGenericResponse.ResponseDataset);
        }
    }

    private void SetUserFolioDetails(string strUserId, string strGroupId, string strSchemeCode, string strAMCCode)
    {
        GenericResponse objGenericResponse = MFManager.GetUserFolioDetails(strUserId, strGroupId, strAMCCode,
            SessionManager.GetLoggedinUser.UserInfo.MFConString);
        if (objGenericResponse.ResponseStatus)
        {
            int nCount = objGenericResponse.ResponseDataset.Tables.Count;
        }
    }

    private void SetUserAMCTransactionDetails(string strUserId, string strGroupId, string strSchemeCode, string strAMCCode,
        string strFolioNo, string strTransactionMode, TransactionDetails objTransactionDetails)
    {
        // With holding validation set to "OFF" no holdings are fetched, and in MODIFY mode the
        // master only gets the saved allocation mode and folio; callers pass non-null details with
        // MODIFY, as they are used here without a check.
        if (MFConfigManager.MF_HOLDING_VALIDATION == "OFF")
        {
            if(strTransactionMode == ((int)MFConstants.TRANSACTION_MODE.MODIFY).ToString())
            {
                Master.SetOrderDetails(objTransactionDetails.AllocationMode, objTransactionDetails.FolioNo);
                
            }
        }
        else
        {
           GenericResponse objGenericResponse = MFManager.GetUserAMCDetails(strUserId, strGroupId, 1, strSchemeCode, strAMCCode,
               strFolioNo, SessionManager.GetLoggedinUser.UserInfo.MFConString);
           if (objGenericResponse.ResponseStatus && objGenericResponse.ResponseDataset.Tables.Count > 0)
           {
               // The Submit button follows the master's result; if the holdings call fails or
               // returns no tables, the button keeps whatever state it had.
               if (!Master.SetUserAMCTransactionDetails(strUserId, strGroupId, objGenericResponse.ResponseDataset, strTransactionMode, objTransactionDetails))
               {
                   btnSubmit.Enabled = false;
               }
               else
               {
                   btnSubmit.Enabled = true;
               }
           }
        }
        // In MODIFY mode the saved order picks the radio button: CloseAccount "Y" means
        // redeem-all, otherwise Units and Amount are checked in turn; if both are above zero,
        // amount is applied last and wins, disabling the units box.
        if (strTransactionMode == ((int)MFConstants.TRANSACTION_MODE.MODIFY).ToString())
        {
            //Fill Transaction Details
            if (objTransactionDetails != null)
            {
                if (objTransactionDetails.CloseAccount == "Y")
                {
                    rRedeemAllUnit.Checked = true;
                }
                else
                {
                    if (objTransactionDetails.Units > 0)
                    {
                        rUnitsToBeRedeemed.Checked = true;
                        // Shown with two decimals, so saved units of 12.3456 display as 12.35,
                        // though confirm keeps four decimals.
                        txtUnitsRedeemed.Value = objTransactionDetails.Units.ToString("0.00");
                        txtUnitsRedeemed.Disabled = false;
                        txtAmountRedeemed.Disabled = true;
                    }
                    if (objTransactionDetails.Amount > 0)
                    {
                        rAmountToBeRedeemed.Checked = true;
                        txtAmountRedeemed.Value = objTransactionDetails.Amount.ToString("0.00");
                        txtAmountRedeemed.Disabled = false;
                        txtUnitsRedeemed.Disabled = true;
                    }
                }
            }
        }
        else
        {
            // A new order starts as redeem-all with both text boxes disabled, so nothing typed is
            // used until the user picks units or amount.
            rRedeemAllUnit.Checked = true;
            txtAmountRedeemed.Disabled = true;
            txtUnitsRedeemed.Disabled = true;
        }
    }

    /// <summary>
    /// Only switches the page to its confirm step; the entered values are read later in
    /// btnConfirm_Click. Errors are logged and no message is shown.
    /// </summary>
    protected void btnSubmit_Click(object sender, System.EventArgs e)
    {
        try
        {
            //Disable Fields
            DisableFields();
            // Hides the submit panel and shows the confirm panel; EnableFields reverses both.
            divSubmit.Style.Add("display", "none");
            divConfirm.Style.Add("display", "block");
        }
        catch (Exception exc)
        {
            ErrorLog.WriteLog("frmRedeemTransaction.aspx", "btnSubmit_Click", exc.ToString());
        }
    }

    protected void btnConfirm_Click(object sender, System.EventArgs e)
    {
        try
        {
            //Get Submitted details
            TransactionDetails objTransactionDetails = new TransactionDetails();
            objTransactionDetails.SchemeCode = hidSchemeCode.Value.Trim();
            objTransactionDetails.AMCCode = hidAMCCode.Value.Trim();
            objTransactionDetails.TransactionType = "R";
            // hidTransactionMode is set only on the modify path, so an empty value falls through
            // to NEW.
            if (hidTransactionMode.Value == ((int)MFConstants.TRANSACTION_MODE.MODIFY).ToString())
            {
                objTransactionDetails.TransactionMode = ((int)MFConstants.TRANSACTION_MODE.MODIFY).ToString();
                objTransactionDetails.TransactionSeqNo = hidTransactionNo.Value.Trim();
            }
            else
            {
                objTransactionDetails.TransactionMode = ((int)MFConstants.TRANSACTION_MODE.NEW).ToString();
            }
            // The three options are tested in order and only the first checked one counts; if none
            // is checked, units and amount stay 0 and RedeemOption is not set.
            double nUnitsRequests = 0;
            double nAmountRequested = 0;
            //Check Redeem type
            if (rRedeemAllUnit.Checked)
            {
                //Get Scheme Available Units
                nUnitsRequests = Master.GetRedeemUnits();
                objTransactionDetails.CloseAccount = "Y";
                objTransactionDetails.RedeemOption = ((int)(MFConstants.REDEEM_TYPE.ENTIRE_BALANCE)).ToString();
            }
            else if (rUnitsToBeRedeemed.Checked)
            {
                nUnitsRequests = Math.Round(Convert.ToDouble(txtUnitsRedeemed.Value), 4);
                objTransactionDetails.RedeemOption = ((int)(MFConstants.REDEEM_TYPE.UNITS)).ToString();
            }
            else if (rAmountToBeRedeemed.Checked)
            {
                // Amount is rounded to two decimals, so "250.456" becomes 250.46.
                nAmountRequested = Math.Round(Convert.ToDouble(txtAmountRedeemed.Value), 2);
                objTransactionDetails.RedeemOption = ((int)(MFConstants.REDEEM_TYPE.AMOUNT)).ToString();
            }
            objTransactionDetails.Units = nUnitsRequests;
            objTransactionDetails.Amount = nAmountRequested;

            
            GenericResponse objGenericResponse = Master.SubmitTransaction(objTransactionDetails, "C");
            if (!objGenericResponse.ResponseStatus)
            {
                // Each returned message is prefixed with "<br/><li>" and the joined text is shown,
                // then the inputs are unlocked so the user can correct the order.
                StringBuilder sbMessages = new StringBuilder();
                foreach (string strMsg in objGenericResponse.Messages)
                {
                    sbMessages.Append("<br/><li>");
                    sbMessages.Append(strMsg);
                }
                Master.SetErrorMessage(sbMessages.ToString(), false);
                EnableFields();
            }
            else
            {
                // On success the message depends on the mode: MF145 for a change to a saved order,
                // MF46 for a new one.
                if (hidTransactionMode.Value == ((int)MFConstants.TRANSACTION_MODE.MODIFY).ToString())
                {
                    Master.SetErrorMessage(MsgManager.GetMsgCodeValue("MF145"), true);
                }
                else
                {
                    //MF Fund Redeemed Successfully
                    Master.SetErrorMessage(MsgManager.GetMsgCodeValue("MF46"), true);
                }
            }
                
        }
        catch (Exception exc)
        {
            ErrorLog.WriteLog("frmRedeemTransaction.aspx", "btnSubmit_Click", exc.ToString());
            Master.SetErrorMessage(MsgManager.GetMsgCodeValue("MF45"), false);
        }
    }
    #endregion

    #region "Page Helper Methods"
    /// <summary>
    /// Locks every input while the confirm panel is shown, so the user confirms the values they
    /// already entered.
    /// </summary>
    private void DisableFields()
    {
        rRedeemAllUnit.Disabled = true;
        rAmountToBeRedeemed.Disabled = true;
        rUnitsToBeRedeemed.Disabled = true;
        txtUnitsRedeemed.Disabled = true;
        txtAmountRedeemed.Disabled = true;
        chkTC.Enabled = false;
    }

    /// <summary>
    /// Re-enables the radio buttons, but only the text box that matches the checked option; with
    /// redeem-all both boxes stay disabled. Also restores the submit panel.
    /// </summary>
    private void EnableFields()
    {
        rRedeemAllUnit.Disabled = false;
        rAmountToBeRedeemed.Disabled = false;
        rUnitsToBeRedeemed.Disabled = false;
        if (rUnitsToBeRedeemed.Checked)
        {
            txtUnitsRedeemed.Disabled = false;
        }
        if (rAmountToBeRedeemed.Checked)
        {
            txtAmountRedeemed.Disabled = false;
        }
        chkTC.Enabled = true;

        divSubmit.Style.Add("display", "block");
        divConfirm.Style.Add("display", "none");
    }

    protected void btnBack_Click(object sender, System.EventArgs e)
    {
        // Server.Transfer with preserveForm false: the lookup page runs in this same request
        // without this page's form and query values, and the browser URL does not change.
        Server.Transfer("frmSchemeLookup.aspx", false);
    }

    protected void btnCancel_Click(object sender, System.EventArgs e)
    {
        // Returns from the confirm step to editing without sending anything.
        EnableFields();
    }
    #endregion
}
