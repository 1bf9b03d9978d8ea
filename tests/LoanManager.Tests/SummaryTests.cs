/*
 * Checks the summary totals over all loans.
 */
using Xunit;

namespace LoanManager.Tests
{
    public class SummaryTests : AppTest
    {
        [Fact]
        public void SummaryTotalsLoansInterestAndRepayments()
        {
            long id = Loan("Ann", 0, 600);
            Loan("Bob", 0, 400);
            Entry(id, 100, "Interest Applied");
            Entry(id, -300, "repaid");
            // Loans are 600 + 400 = 1,000; the balance is 1,000 + 100 interest − 300 repaid = 800.
            string output = Run("tap summary");
            Assert.Contains("accounts\n2\nloans\n1,000.00\ninterest\n100.00\nrepaid\n300.00\nbalance\n800.00\n", Last(output));
        }
    }
}
