/*
 * Adds a balance and last-transaction date to a loan record, and derives the balance plus the
 * simple interest accrued since that date.
 */
using System;

namespace LoanManager
{
    public class DueList:LoanDetails
    {
        public double Balance { get; set; }

        public DateTime lastTrans { get; set; }

        public double Interest
        {
            get
            {
                TimeSpan tsDays = DateTime.Now.Date - this.lastTrans;
                int i_days = tsDays.Days;
                // A month counts as 30 days, so 1000 at 12% after 30 days gives 1000 + 10 = 1010.
                return Balance + Balance * ((double)LoanInterest / 100) * i_days / 12 / 30;
                
            }
        }
    }

}
