using System;
using System.IO;
using WindowsPhone;
using Xunit;

// The phone's statics and the current folder are one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LoanManager.Tests
{
    /// <summary>
    /// Each test runs in a fresh current folder, so the app starts on a new database, and drives the
    /// app through the phone host with the user's commands.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        protected AppTest()
        {
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(Path.GetTempPath());
            Directory.Delete(folder, true);
        }

        /// <summary>Starts the app, runs the commands and gives back all that the host printed.</summary>
        protected static string Run(params string[] commands)
        {
            var output = new StringWriter();
            PhoneHost.Run(typeof(App).Assembly, new StringReader(string.Join("\n", commands)), output);
            return output.ToString();
        }

        /// <summary>The last command and the screen after it.</summary>
        protected static string Last(string output)
        {
            return output.Substring(output.LastIndexOf("\n> ") + 1);
        }

        protected static string Day(int daysAgo)
        {
            return DateTime.Now.Date.AddDays(-daysAgo).ToString("dd-MM-yyyy");
        }

        /// <summary>Stores a loan through Database, after a first start of the app has made the database.</summary>
        protected static long Loan(string name, int daysAgo, decimal amount, decimal period = 30)
        {
            if (!File.Exists(App.ConnectionString))
                Run();
            var loan = new LoanDetails { LoanName = name, LoanAddress = name + " Street", LoanPhone = "555-0100",
                LoanDate = DateTime.Now.Date.AddDays(-daysAgo), LoanAmount = amount, LoanInterest = 12, LoanPeriod = period };
            Database.SaveLoan(loan);
            return loan.LoanID;
        }

        protected static void Entry(long loanID, decimal amount, string type, string remarks = "")
        {
            Database.DoTransactions(new Transactions { LoanID = loanID, TransDate = DateTime.Now.Date, TransAmount = amount, TransType = type, TransRemarks = remarks });
        }
    }
}
