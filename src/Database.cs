/*
 * Reads and writes the loan store through LoanManager, a LINQ to SQL DataContext over the local
 * database file named by App.ConnectionString. Each Database method opens its own context, applies
 * one change, calls SubmitChanges and disposes the context. Entity objects passed in therefore
 * come from a different context. When the database file does not exist, each method does nothing.
 */
using System;
using System.Data.Linq.Mapping;
using System.Data.Linq;
using System.Linq;

namespace LoanManager
{
    public class MyTrans
    {
        public DateTime Date {get; set;}
        public long TransID {get; set;}
        public string Details { get; set; }
        public double Amount { get; set; }
    }
    
    internal class Database
    {
        //For Loans
        internal static void SaveLoan(LoanDetails l)
        {
            using (LoanManager lmDB = new LoanManager(App.ConnectionString))
            {
                if (lmDB.DatabaseExists())
                {
                    lmDB.LoanDetails.InsertOnSubmit(l);
                    lmDB.SubmitChanges();
                }
            }
        }

        internal static void DoTransactions(Transactions t)
        {
            using (LoanManager lmDB = new LoanManager(App.ConnectionString))
            {
                if (lmDB.DatabaseExists())
                {
                    lmDB.Transactions.InsertOnSubmit(t);
                    lmDB.SubmitChanges();
                }
            }
        }

        /// <summary>
        /// The passed row belongs to another context, so the matching row is found again by TransID
        /// in this one. Every row of the table is read to find it.
        /// </summary>
        internal static void DeleteTransaction(Transactions t)
        {
            using (LoanManager lmDB = new LoanManager(App.ConnectionString))
            {
                if (lmDB.DatabaseExists())
                {
                    foreach (Transactions trans in lmDB.Transactions)
                    {
                        if (trans.TransID == t.TransID)
                        {
                            lmDB.Transactions.DeleteOnSubmit(trans);
                        }
                    }
                    lmDB.SubmitChanges();
                }
            }
        }

        /// <summary>
        /// Copies each editable field onto the stored row with the same LoanID. LoanID itself is
        /// left unchanged, and when no row matches, nothing changes.
        /// </summary>
        internal static void UpdateLoan(LoanDetails l)
        {
            using (LoanManager lmWorker = new LoanManager(App.ConnectionString))
            {
                if (lmWorker.DatabaseExists())
                {
                    IQueryable<LoanDetails> LQuery = from x in lmWorker.LoanDetails where x.LoanID == l.LoanID select x;

                    foreach (LoanDetails ln in LQuery)
                    {
                        ln.LoanName = l.LoanName;
                        ln.LoanAddress = l.LoanAddress;
                        ln.LoanAmount = l.LoanAmount;
                        ln.LoanDate = l.LoanDate;
                        ln.LoanInterest = l.LoanInterest;
                        ln.LoanPhone = l.LoanPhone;
                        ln.LoanProfession = l.LoanProfession;
                        ln.LoanPeriod = l.LoanPeriod;
                        ln.Details = l.Details;
                    }
                    lmWorker.SubmitChanges();
                }
            }
        }
    }

    public class LoanManager : DataContext
    {
        /// <summary>
        /// One attribute-based mapping, built from the mapping attributes on the entity classes, is
        /// shared by every context made with the single-argument constructor.
        /// </summary>
        private static MappingSource mappingSource = new AttributeMappingSource();

        public LoanManager(string connection) : base(connection, mappingSource) { }
        public LoanManager(string connection, MappingSource mappingSource) : base(connection, mappingSource) { }

        /// <summary>
        /// Each access returns this context's table, used for queries and for queuing inserts and
        /// deletes until SubmitChanges.
        /// </summary>
        public Table<LoanDetails> LoanDetails
        {
            get { return GetTable<LoanDetails>(); }
        }

        public Table<Transactions> Transactions
        {
            get { return GetTable<Transactions>(); }
        }
    }
}
