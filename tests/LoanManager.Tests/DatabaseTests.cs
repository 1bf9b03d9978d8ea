/*
 * Checks that the app's compact database file is created on first start and survives a later one,
 * and that the Database helpers write rows a new LoanManager context then reads back.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace LoanManager.Tests
{
    public class DatabaseTests : AppTest
    {
        [Fact]
        public void TheFirstStartCreatesTheDatabaseAndALaterStartKeepsItsLoans()
        {
            Run();
            Assert.True(File.Exists("isostore:/LoanManager.sdf"));
            Loan("Ann", 0, 1000);
            // The second Run meets an existing file, so Ann's loan must still be the only row
            // afterwards.
            Run();
            using (var db = new LoanManager(App.ConnectionString))
                Assert.Equal("Ann", db.LoanDetails.Single().LoanName);
        }

        [Fact]
        public void HelpersStoreWhatAFreshContextReadsBack()
        {
            long id = Loan("Ann", 0, 1000);
            var entry = new Transactions { LoanID = id, TransAmount = -250.5m, TransType = "repaid" };
            Database.DoTransactions(entry);
            Entry(id, 10, "fee");
            Database.UpdateLoan(new LoanDetails { LoanID = id, LoanName = "Anna", LoanAmount = 2000, LoanPeriod = 60 });
            // Deleting the repaid entry leaves the fee entry alone, so the loan should list only
            // 10.
            Database.DeleteTransaction(entry);
            using (var db = new LoanManager(App.ConnectionString))
            {
                LoanDetails loan = db.LoanDetails.Single();
                // TransID above zero shows DoTransactions filled in the stored key on the passed
                // object.
                Assert.True(id > 0 && entry.TransID > 0);
                Assert.Equal(new object[] { id, "Anna", 2000m, 60m }, new object[] { loan.LoanID, loan.LoanName, loan.LoanAmount, loan.LoanPeriod });
                Assert.Equal(new[] { 10m }, loan.Transactions.Select(t => t.TransAmount.Value));
            }
        }
    }
}
