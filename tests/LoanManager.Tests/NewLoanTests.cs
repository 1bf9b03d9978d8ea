/*
 * Checks the loan form: its required-field messages, the interest preview, discarding with reject,
 * and opening it filled for an update from search or from the ledger.
 */
using Xunit;

namespace LoanManager.Tests
{
    public class NewLoanTests : AppTest
    {
        [Fact]
        public void AcceptChecksEachRequiredFieldAndRejectStoresNothing()
        {
            // Each accept comes after one more field is filled, so the five messages appear in
            // order; entering the amount with all fields set previews 10,000 × 12% × 30 / 360 =
            // 100.00.
            string output = Run("tap new loan", "tap accept", "type tbName Ann", "tap accept", "type tbPhone 555-0100", "tap accept",
                "type tbAmount 10000", "tap accept", "type tbInterest 12", "tap accept", "type tbPeriod 30", "enter tbAmount", "tap reject");
            foreach (string message in new[] { "Name of the Borrower required.", "Phone Number of the Borrower required.",
                "Loan Amount required.", "Rate of Interest in % per annum is required.", "Loan Period in days required." })
                Assert.Contains("> tap accept\n[Loan Details] " + message + "\nnew loan\n", output);
            Assert.Contains("Interest\n100.00\n", output);
            Assert.Contains("tbInterest*: 12\n", output);
            Assert.StartsWith("> tap reject\nloans due\nno accounts yet\n", Last(output));
        }

        [Fact]
        public void UpdateFromSearchAndAccountFromTheLedgerOpenTheLoanFilledAndStoreTheChange()
        {
            Loan("Ann", 0, 1000);
            // Holding a search row offers update; the form opens with the stored values, the
            // amount and rate shown with two decimals.
            string output = Run("tap search", "hold lstDue 1 update", "type tbName Anna", "tap accept");
            Assert.Contains("update loan\nlstDue:\nName\ntbName: Ann\n", output);
            Assert.Contains("tbAmount: 1,000.00\nInterest (% per annum)\ntbInterest: 12.00\nPeriod (days)\ntbPeriod: 30\n", output);
            Assert.Contains("1. Anna | 555-0100 | call", Last(output));
            // The account button on the ledger opens the same form for the loan just renamed.
            output = Run("tap search", "tap lstDue 1", "tap account", "type tbPhone 555-0199", "tap accept");
            Assert.Contains("update loan\nlstDue:\nName\ntbName: Anna\n", output);
            Assert.StartsWith("> tap accept\nAnna\nAnn Street\n555-0199\n", Last(output));
        }
    }
}
