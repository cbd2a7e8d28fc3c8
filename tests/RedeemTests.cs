/*
 * Each test signs in with a chosen user, group and admin flag, then walks the redemption page
 * through its postbacks and checks the HTML and the stored mf_order rows. Cookies carry the
 * session between requests, and each response's HTML becomes the form that the next Post fills and
 * submits. An order takes two postbacks, Submit and then Confirm.
 */
using System.Net;
using System.Text.RegularExpressions;
using Npgsql;
using Xunit;

// Drives the site that start.sh started, over HTTP as a browser does, and reads the orders back from its database
public class RedeemTests
{
    const string Scheme = "MF/frmRedeemTransaction.aspx?SchemeCode=S1&AMCCode=A1";
    /// <summary>
    /// Joins one order's columns with '|' so a whole row compares as one string, in the order user,
    /// folio, allocation mode, close account, redeem option, units, amount.
    /// </summary>
    const string Orders = "select concat_ws('|', user_id, folio_no, allocation_mode, close_account, redeem_option, units, amount) from mf_order";
    const string LastOrder = Orders + " order by transaction_no desc limit 1";
    const string CountOrders = "select count(*) from mf_order";
    /// <summary>
    /// The cookie container keeps the session cookie set at sign-in for every later request.
    /// </summary>
    readonly HttpClient client = new(new HttpClientHandler { CookieContainer = new CookieContainer() });
    /// <summary>
    /// Replaced by the final URL after redirects, so form actions resolve against the page that
    /// rendered them.
    /// </summary>
    Uri url = new("http://127.0.0.1:8080/");
    string html = "";

    async Task Open(string page, string user = "C1", string group = "G1", int admin = 0)
    {
        // Escaping keeps the page's own ? and & inside the one ReturnUrl value instead of
        // splitting them into sign-in parameters.
        var response = await client.GetAsync(new Uri(url, $"/stubs/SignIn.aspx?UserId={user}&GroupId={group}&Admin={admin}&ReturnUrl=/"
            + Uri.EscapeDataString(page)));
        url = response.RequestMessage!.RequestUri!;
        html = await response.Content.ReadAsStringAsync();
    }

    // Posts the form as a browser does: no disabled field, no unchecked option; then the fields given, "id=value"
    async Task Post(params string[] fields)
    {
        var form = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(html, "<input [^>]*>"))
            if (!Regex.IsMatch(m.Value, "disabled|\"submit\"") && (!Regex.IsMatch(m.Value, "\"(radio|checkbox)\"") || m.Value.Contains("checked")))
                form[Attr(m.Value, "name")] = Attr(m.Value, "value");
        foreach (Match m in Regex.Matches(html, "<select name=\"([^\"]+)\".*?</select>", RegexOptions.Singleline))
            form[m.Groups[1].Value] = Regex.Match(m.Value, "selected=\"selected\" value=\"([^\"]*)\"").Groups[1].Value;
        foreach (var field in fields)
            form[Name(field.Split('=')[0])] = field.Split('=', 2)[1];
        // The action attribute is HTML-encoded, so &amp; is decoded before the URL is built.
        var action = WebUtility.HtmlDecode(Regex.Match(html, "action=\"([^\"]*)\"").Groups[1].Value);
        // The reply replaces html, so the next Post sends this page's fields and view state.
        html = await (await client.PostAsync(new Uri(url, action), new FormUrlEncodedContent(form))).Content.ReadAsStringAsync();
    }

    async Task Order(params string[] fields)
    {
        await Post([.. fields, "btnSubmit=Submit"]);
        // After Submit the choices must be locked while the page waits for Confirm.
        Assert.Contains("disabled", Tag("rRedeemAllUnit"));
        await Post("btnConfirm=Confirm");
    }

    /// <summary>
    /// The leading space makes the attribute name match whole, so value does not match inside a
    /// longer name; a missing attribute gives an empty string.
    /// </summary>
    static string Attr(string tag, string attribute) => WebUtility.HtmlDecode(Regex.Match(tag, $" {attribute}=\"([^\"]*)\"").Groups[1].Value);
    /// <summary>
    /// Matches the bare id or a rendered name ending in $ and the id; the first match in the page
    /// wins.
    /// </summary>
    string Name(string id) => Regex.Match(html, $"name=\"((?:[^\"]*\\$)?{id})\"").Groups[1].Value;
    string Tag(string id) => Regex.Match(html, $"<input [^>]*id=\"[^\"]*{id}\"[^>]*>").Value;

    static string Sql(string sql)
    {
        using var con = new NpgsqlConnection("Host=127.0.0.1;Database=ft;Username=ft;Password=ft");
        con.Open();
        // ExecuteScalar gives the first column of the first row, read here as a string.
        return Convert.ToString(new NpgsqlCommand(sql, con).ExecuteScalar())!;
    }

    [Fact]
    public async Task NewOrderRedeemsAllUnitsUnitsOrAmount()
    {
        await Open(Scheme);
        Assert.Contains("Equity Growth Fund", html);
        Assert.Contains(">100.0000<", html);
        await Order();
        Assert.Contains("Your redemption order is placed.", html);
        // With the default choice the order stores close_account Y, redeem option 1 and all 100
        // held units.
        Assert.Equal("C1|F1||Y|1|100.0000|0.00", Sql(LastOrder));
        await Open(Scheme);
        await Order("rRedeem=rUnitsToBeRedeemed", "txtUnitsRedeemed=10");
        Assert.Equal("C1|F1|||2|10.0000|0.00", Sql(LastOrder));
        await Open(Scheme);
        await Order("rRedeem=rAmountToBeRedeemed", "txtAmountRedeemed=500");
        Assert.Equal("C1|F1|||3|0.0000|500.00", Sql(LastOrder));
    }

    [Fact]
    public async Task OrderBeyondTheHoldingOrOfNothingIsRefused()
    {
        await Open(Scheme);
        string orders = Sql(CountOrders);
        await Order("rRedeem=rUnitsToBeRedeemed", "txtUnitsRedeemed=101");
        Assert.Contains("You cannot redeem more units than the folio holds.", html);
        Assert.DoesNotContain("disabled", Tag("txtUnitsRedeemed"));
        await Order("rRedeem=rAmountToBeRedeemed", "txtAmountRedeemed=2550.01");
        Assert.Contains("You cannot redeem a larger amount than the holding is worth.", html);
        await Order("rRedeem=rUnitsToBeRedeemed", "txtUnitsRedeemed=0");
        Assert.Contains("Choose what to redeem", html);
        // An unchanged count shows that none of the three refused orders was stored.
        Assert.Equal(orders, Sql(CountOrders));
    }

    [Fact]
    public async Task ModifyUpdatesTheStoredOrder()
    {
        await Open("MF/frmRedeemTransaction.aspx?TransactionMode=2&TransactionNo=1");
        Assert.Contains(">40.0000<", html);
        Assert.Contains("value=\"10.00\"", Tag("txtUnitsRedeemed"));
        string orders = Sql(CountOrders);
        await Order("txtUnitsRedeemed=5");
        Assert.Contains("Your redemption order is changed.", html);
        // Order 1 keeps its folio F2 and allocation mode F while its units go from 10 to 5.
        Assert.Equal("C1|F2|F||2|5.0000|0.00", Sql(Orders + " where transaction_no = 1"));
        // The same count shows the change updated the row instead of adding one.
        Assert.Equal(orders, Sql(CountOrders));
    }

    [Fact]
    public async Task UnknownOrderNumberIsNotFound()
    {
        await Open("MF/frmRedeemTransaction.aspx?TransactionMode=2&TransactionNo=999");
        Assert.Contains("The scheme or order asked for was not found.", html);
    }

    [Fact]
    public async Task AdminOrdersForTheClientChosen()
    {
        await Open(Scheme, "ADMIN", "G0", 1);
        // Go loads the chosen client's holding; the order is then stored under C2, not under the
        // signed-in admin.
        await Post("txtClientId=C2", "ddlGroupId=G2", "btnGo=Go");
        Assert.Contains(">60.0000<", html);
        await Order();
        Assert.Equal("C2|F3||Y|1|60.0000|0.00", Sql(LastOrder));
    }

    [Fact]
    public async Task FolioChangeShowsThatFoliosHolding()
    {
        await Open(Scheme);
        // Naming the drop-down in __EVENTTARGET posts the change as its automatic postback would.
        await Post("ddlFolio=F2", "__EVENTTARGET=" + Name("ddlFolio"));
        Assert.Contains(">40.0000<", html);
    }

    [Fact]
    public async Task CancelOpensTheFieldsAndStoresNothing()
    {
        await Open(Scheme);
        string orders = Sql(CountOrders);
        await Post("btnSubmit=Submit");
        await Post("btnCancel=Cancel");
        Assert.DoesNotContain("disabled", Tag("rRedeemAllUnit"));
        // The confirmation block is hidden again after Cancel.
        Assert.Contains("divConfirm\" style=\"display:none", html);
        Assert.Equal(orders, Sql(CountOrders));
    }

    [Fact]
    public async Task BackListsTheSchemes()
    {
        await Open(Scheme);
        await Post("btnBack=Back");
        Assert.Contains("frmRedeemTransaction.aspx?SchemeCode=S2&amp;AMCCode=A2", html);
    }

    [Fact]
    public async Task BareRequestIsRefused()
    {
        await Open("MF/frmRedeemTransaction.aspx");
        Assert.Contains("The request has no parameters.", html);
    }
}
