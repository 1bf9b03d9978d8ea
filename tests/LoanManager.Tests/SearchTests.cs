/*
 * Checks search filtering and deleting a loan from its held row.
 */
using System.Linq;
using Xunit;

namespace LoanManager.Tests
{
    public class SearchTests : AppTest
    {
        [Fact]
        public void TypingFiltersByNameAndDeleteRemovesTheLoanWithItsEntries()
        {
            Loan("Ann Lee", 0, 1000);
            Entry(Loan("Bob Ray", 0, 500), 50, "fee");
            // Typing bo keeps Bob Ray, so the filter ignores case; the database read below shows
            // that delete also removed Bob's only entry.
            string output = Run("tap search", "type searchTextBox bo", "hold lstDue 1 delete", "ok");
            Assert.Contains("searchTextBox: bo\nlstDue:\n  1. Bob Ray | 555-0100 | call\n[back]", output);
            Assert.Contains("[Delete Loan Account] Do you want to Delete this Loan Account?\nok / cancel?\nloans due\n", Last(output));
            using (var db = new LoanManager(App.ConnectionString))
            {
                Assert.Equal("Ann Lee", db.LoanDetails.Single().LoanName);
                Assert.Empty(db.Transactions);
            }
        }
    }
}
