/*
 * Exercises the start page and the pages reached from it: creating a loan, which loans count as
 * due, the due interest figure, calling a borrower, and the back button's path through the pages.
 */
using System;
using Xunit;

namespace LoanManager.Tests
{
    public class MainPageTests : AppTest
    {
        [Fact]
        public void ANewLoanIsStoredAndSearchOpensItsLedger()
        {
            string output = Run("tap new loan", "type tbName Ann Lee", "type tbAddress 1 Main St", "type tbPhone 555-0101",
                "type tbAmount 1000", "type tbInterest 12", "type tbPeriod 30", "tap accept");
            Assert.StartsWith("loans due\nno accounts yet\n", output);
            // The new loan is not listed as due, so the start page moves from no accounts to no
            // loans due.
            Assert.StartsWith("> tap accept\nloans due\nno loans are due\n", Last(output));
            output = Run("tap search", "tap lstDue 1 Ann Lee");
            Assert.Contains("1. Ann Lee | 555-0101 | call", output);
            Assert.Contains("Ann Lee\n1 Main St\n555-0101\n", Last(output));
            Assert.Contains("balance\n1,000.00\n", Last(output));
        }

        [Fact]
        public void ListsTheLoansPastTheirPeriodThatStillHaveABalance()
        {
            // Due, at exactly its 30 days, is listed; Early, at 29, is not; and Repaid is past its
            // period but has a zero balance.
            Loan("Due", 30, 1000);
            Loan("Early", 29, 1000);
            Entry(Loan("Repaid", 31, 1000), -1000, "repaid");
            string output = Run();
            Assert.Contains("lstDue:\n  1. Due | 1,000.00 | call\n[", output);
            Assert.DoesNotContain("no loans are due", output);
        }

        [Fact]
        public void InterestOnTheBalanceRunsFromTheLastEntry()
        {
            var due = new DueList { Balance = 1000, LoanInterest = 12, lastTrans = DateTime.Now.Date.AddDays(-30) };
            // Interest is the balance with interest added: 1,000 × 12% × 30 / 360 = 10, so 1,010,
            // compared to six places.
            Assert.Equal(1010, due.Interest, 6);
        }

        [Fact]
        public void CallDialsTheBorrowerFromTheStartPageAndFromSearch()
        {
            Loan("Ann", 31, 1000);
            // Call works on the start page's due row and on the search list, each showing the
            // dialer prompt and returning to its own page.
            string output = Run("tap lstDue 1 call", "tap search", "tap lstDue 1 call");
            Assert.Contains("> tap lstDue 1 call\ndialer: call Ann at 555-0100?\nloans due", output);
            Assert.Contains("dialer: call Ann at 555-0100?\nsearch", output);
        }

        [Fact]
        public void BackReturnsToThePageBeforeAndClosesTheAppOnTheStartPage()
        {
            Loan("Ann", 0, 1000);
            string output = Run("tap summary", "tap back", "tap search", "tap lstDue 1", "tap back", "back", "back");
            Assert.Contains("> tap back\nloans due", output);
            Assert.Contains("> tap back\nsearch", output);
            Assert.Contains("> back\nloans due", output);
            Assert.EndsWith("> back\n(app closed)\n", output);
        }
    }
}
