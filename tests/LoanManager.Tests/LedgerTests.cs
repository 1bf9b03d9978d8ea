/*
 * Drives a loan's ledger through the phone host: loans and entries come from the test helpers,
 * search and a due-list row open the ledger, and the printed screens and dialogs are matched.
 */
using System;
using System.Globalization;
using Xunit;

namespace LoanManager.Tests
{
    public class LedgerTests : AppTest
    {
        static readonly string Today = DateTime.Now.ToString("MMM dd");

        [Fact]
        public void NewRecordStoresCreditsAndDeductionsAndRefusesBadEntries()
        {
            Loan("Ann", 10, 1000);
            // The first record is cancelled, so its 50 is never stored; the second is dated before
            // the loan, then lacks an amount and a type, one error per accept; the third is a
            // deduction.
            string output = Run("tap search", "tap lstDue 1", "tap new record", "type tbAmount 50", "type acType fee", "tap cancel",
                "tap new record", "type tbLoanDate " + Day(11), "tap accept", "tap accept", "type tbAmount 200", "tap accept",
                "type acType fee", "tap accept", "tap new record", "type tbAmount 300", "check cbDeduct", "type acType repaid", "tap accept");
            Assert.Contains("> tap accept\n[Transaction Details] Transaction Date can't be prior to Loan Date.\nnew record\nDate\ntbLoanDate*: " + Day(0), output);
            Assert.Contains("> tap accept\n[Transaction Details] Transaction Amount required.\n", output);
            Assert.Contains("> tap accept\n[Transaction Details] Transaction Type required.\n", output);
            // 900.00 is 1,000 plus the 200 fee less the 300 deduction, which is listed as
            // negative.
            Assert.Contains("lstTrans:\n  1. " + Today + " | fee | remarks | 200.00\n  2. " + Today + " | repaid | remarks | -300.00\nbalance\n900.00\n", Last(output));
        }

        [Fact]
        public void ApplyInterestChargesTheDaysSinceTheLastEntryOnce()
        {
            Loan("Ann", 30, 12000);
            string output = Run("tap search", "tap lstDue 1", "tap apply int", "cancel", "tap apply int", "ok", "tap apply int");
            // 120.00 equals 12,000 × 12% × 30 / 360; the cancelled first try applies nothing, and
            // the third try finds no days since today's entry.
            Assert.Contains("[Apply Interest] Interest till date will be 120.00. Do you want to apply it?", output);
            Assert.Contains("lstTrans:\n  1. " + Today + " | Interest Applied | remarks | 120.00\nbalance\n12,120.00\n", output);
            Assert.StartsWith("> tap apply int\n[Apply Interest] No interest available to apply.\n", Last(output));
            // The balance is shown in the invariant culture and read back so on a phone with a decimal comma.
            Loan("Bea", 30, 12000);
            var culture = CultureInfo.CurrentCulture;
            // German writes decimals with a comma; the finally restores the culture, which later
            // tests in this process share.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { output = Run("tap search", "tap lstDue 2", "tap apply int", "ok"); }
            finally { CultureInfo.CurrentCulture = culture; }
            Assert.Contains("balance\n12,120.00\n", Last(output));
        }

        [Fact]
        public void AnEntryShowsItsRemarksAndIsDeletedAfterOK()
        {
            Entry(Loan("Ann", 0, 1000), 200, "fee", "paid late");
            // Tapping the remarks shows them; tapping the row's Rectangle asks to delete, and only
            // the confirmed second try removes the entry.
            string output = Run("tap search", "tap lstDue 1", "tap lstTrans 1 remarks", "tap lstTrans 1 Rectangle", "cancel", "tap lstTrans 1 Rectangle", "ok");
            Assert.Contains("> tap lstTrans 1 remarks\n[Transaction Details] paid late\n", output);
            Assert.Contains("[Delete Transaction] Do you want to delete 'fee' for an amount of '200.00'?", output);
            Assert.Contains("lstTrans:\nbalance\n1,000.00\n", Last(output));
        }
    }
}
