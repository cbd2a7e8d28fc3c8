/*
 * Reads and writes mutual fund data in PostgreSQL through Npgsql. Every query goes through
 * MFManager.Query, which binds positional values as @p0, @p1 and so on and returns a
 * GenericResponse whose DataSet holds one table per result set. TransactionDetails loads a stored
 * order and saves a new or changed one into mf_order, and MFConfigManager reads the holding-check
 * switch from the application settings.
 */
using System;
using System.Configuration;
using System.Data;
using Npgsql;
using FT.GenericBL;

namespace FT.MutualFundBL
{
    public static class MFConstants
    {
        /// <summary>
        /// Save compares TransactionMode with the number as text, so a mode of "2" means MODIFY.
        /// </summary>
        public enum TRANSACTION_MODE { NEW = 1, MODIFY = 2 }
        public enum REDEEM_TYPE { ENTIRE_BALANCE = 1, UNITS = 2, AMOUNT = 3 }
    }

    public static class MFConfigManager
    {
        public static string MF_HOLDING_VALIDATION
        {
            get { return ConfigurationManager.AppSettings["MF_HOLDING_VALIDATION"]; }
        }
    }

    public class TransactionDetails
    {
        private const string COLUMNS = "transaction_type,user_id,group_id,scheme_code,amc_code,folio_no,allocation_mode,close_account,redeem_option,units,amount";

        /// <summary>
        /// Fields start as empty strings rather than null, so a partly filled order still sends
        /// strings to the query.
        /// </summary>
        public string TransactionSeqNo = string.Empty;
        public string TransactionType = string.Empty;
        public string TransactionMode = string.Empty;
        public string UserId = string.Empty;
        public string GroupId = string.Empty;
        public string SchemeCode = string.Empty;
        public string AMCCode = string.Empty;
        public string FolioNo = string.Empty;
        public string AllocationMode = string.Empty;
        public string CloseAccount = string.Empty;
        public string RedeemOption = string.Empty;
        public double Units;
        public double Amount;

        public TransactionDetails() { }

        //Loads the stored order of that number and type; an unknown one leaves SchemeCode empty
        public TransactionDetails(string strTransactionNo, string strTransactionType, string strConString)
        {
            // Comparing transaction_no as text lets the number arrive as a string; "1" matches
            // order 1.
            DataTable dt = MFManager.Query(strConString, "select * from mf_order where transaction_no::text=@p0 and transaction_type=@p1",
                strTransactionNo, strTransactionType).ResponseDataset.Tables[0];
            if (dt.Rows.Count == 0)
                return;
            DataRow dr = dt.Rows[0];
            TransactionSeqNo = strTransactionNo;
            TransactionType = strTransactionType;
            UserId = dr["user_id"].ToString();
            GroupId = dr["group_id"].ToString();
            SchemeCode = dr["scheme_code"].ToString();
            AMCCode = dr["amc_code"].ToString();
            FolioNo = dr["folio_no"].ToString();
            AllocationMode = dr["allocation_mode"].ToString();
            CloseAccount = dr["close_account"].ToString();
            RedeemOption = dr["redeem_option"].ToString();
            Units = Convert.ToDouble(dr["units"]);
            Amount = Convert.ToDouble(dr["amount"]);
        }

        //Inserts the order, or updates the stored one when its mode is MODIFY
        public GenericResponse Save(string strConString)
        {
            string strValues = "@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10";
            // Example: TransactionMode "2" updates the row whose number equals TransactionSeqNo;
            // "1" or an empty mode inserts a new row.
            string strSql = TransactionMode == ((int)MFConstants.TRANSACTION_MODE.MODIFY).ToString()
                ? "update mf_order set (" + COLUMNS + ")=(" + strValues + ") where transaction_no::text=@p11"
                : "insert into mf_order(" + COLUMNS + ") values(" + strValues + ")";
            // Twelve values, @p0 to @p11, in COLUMNS order with TransactionSeqNo last; the insert
            // refers only to the first eleven.
            return MFManager.Query(strConString, strSql, TransactionType, UserId, GroupId, SchemeCode, AMCCode, FolioNo,
                AllocationMode, CloseAccount, RedeemOption, Units, Amount, TransactionSeqNo);
        }
    }

    public static class MFManager
    {
        public static GenericResponse GetSchemeDetails(int nMode, string strSchemeCode, string strTransactionType, string strConString, string strXPlazaGroupId)
        {
            // Returns the scheme row for the code, whose scheme_name, amc_name and nav
            // SetSchemeBasicDetails shows.
            return Query(strConString, "select * from scheme where scheme_code=@p0", strSchemeCode);
        }

        public static GenericResponse GetSchemes(string strConString)
        {
            return Query(strConString, "select * from scheme order by scheme_code");
        }

        public static GenericResponse GetUserFolioDetails(string strUserId, string strGroupId, string strAMCCode, string strConString)
        {
            // Joining scheme lets folios be found by AMC code; distinct leaves one row per folio
            // even when it holds several schemes of that AMC.
            return Query(strConString, "select distinct folio_no from holding join scheme using (scheme_code) " +
                "where user_id=@p0 and group_id=@p1 and amc_code=@p2 order by 1", strUserId, strGroupId, strAMCCode);
        }

        //Table 0: the user's folios holding the scheme; table 1: the holding in the folio asked for, else in the first
        public static GenericResponse GetUserAMCDetails(string strUserId, string strGroupId, int nMode, string strSchemeCode, string strAMCCode,
            string strFolioNo, string strConString)
        {
            // Two statements in one command give Tables[0] and Tables[1] and share the
            // placeholders. Value is units times NAV rounded to 2 places, so 10 units at 12.345
            // give 123.45. A null folio is sent as an empty string, which matches any folio, and
            // limit 1 keeps the lowest folio number.
            return Query(strConString, "select folio_no from holding where user_id=@p0 and group_id=@p1 and scheme_code=@p2 order by 1;" +
                "select folio_no, units, round(units * nav, 2) as value from holding join scheme using (scheme_code) where user_id=@p0 " +
                "and group_id=@p1 and scheme_code=@p2 and (folio_no=@p3 or @p3='') order by 1 limit 1",
                strUserId, strGroupId, strSchemeCode, strFolioNo ?? string.Empty);
        }

        public static GenericResponse Query(string strConString, string strSql, params object[] values)
        {
            GenericResponse objGenericResponse = new GenericResponse();
            try
            {
                using (NpgsqlConnection con = new NpgsqlConnection(strConString))
                using (NpgsqlCommand cmd = new NpgsqlCommand(strSql, con))
                {
                    // Value i is bound as parameter p{i}, so it fills every @p{i} in the text; the
                    // third value fills @p2.
                    for (int i = 0; i < values.Length; i++)
                        cmd.Parameters.AddWithValue("p" + i, values[i]);
                    // The adapter opens and closes the connection itself and adds one table per
                    // result set; an insert or update returns no result set and adds none.
                    new NpgsqlDataAdapter(cmd).Fill(objGenericResponse.ResponseDataset);
                }
                // Set only after the fill returns, so any exception leaves it false.
                objGenericResponse.ResponseStatus = true;
            }
            catch (Exception exc)
            {
                ErrorLog.WriteLog("MFManager", "Query", exc.ToString());
                // The full exception goes to the log and only its message to the caller.
                objGenericResponse.Messages.Add(exc.Message);
            }
            return objGenericResponse;
        }
    }
}
