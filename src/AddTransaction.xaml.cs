/*
 * Records one payment or deduction against the loan named by the id in the page query string. Each
 * time the page is shown, the loan's date is read into ld. Pressing accept then checks the entered
 * date, amount and type in that order, builds a Transactions row, hands it to
 * Database.DoTransactions and goes back. Pressing Enter in the date or amount box moves focus to
 * the next field.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace LoanManager
{
    public partial class AddTransaction : PhoneApplicationPage
    {
        /// <summary>
        /// Date of the current loan. It stays DateTime.MinValue when no loan matches the id, and
        /// then no entered date is refused as too early.
        /// </summary>
        DateTime ld;

        public AddTransaction()
        {
            InitializeComponent();
            // The picker defaults to today with the time part removed, so the accept handler
            // compares whole days against the loan date.
            tbLoanDate.Value = DateTime.Now.Date;
            tbLoanDate.ValueStringFormat = "{0:dd-MM-yyyy}";
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            RefreshTransaction();
        }

        /// <summary>
        /// Loads the loan of the ?id= query and keeps its date, so that earlier entries are refused.
        /// </summary>
        private void RefreshTransaction()
        {
            long id = Convert.ToInt32(NavigationContext.QueryString["id"].ToString());
            using (LoanManager loanDataContext = new LoanManager(App.ConnectionString))
            {
                LoanDetails loan = (from x in loanDataContext.LoanDetails where x.LoanID == id select x).FirstOrDefault();
                if (loan != null)
                    ld = loan.LoanDate.Value;
            }
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            // The default back handling is cancelled and GoBack is called directly, which returns
            // to the previous page in the journal.
            e.Cancel = true;
            NavigationService.GoBack();
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {            
            long id = Convert.ToInt32(NavigationContext.QueryString["id"].ToString());
            var ibButton = sender as ApplicationBarIconButton;
            switch (ibButton.Text.ToString())
            {
                case "accept":
                    double amount = 0;
                    // Text that is not a number leaves amount at 0. It is then refused below as a
                    // missing amount instead of raising an error.
                    try { amount = double.Parse(tbAmount.Text.ToString()); }
                    catch (FormatException fe) { fe.Data.Clear(); }
                    // Deduct makes the amount negative, for example 500 becomes -500. The ledger
                    // total adds the amounts, so this lowers it.
                    if (cbDeduct.IsChecked == true)
                        amount = -amount;
                    // A date before the loan date is refused, and the picker is reset to today.
                    if (tbLoanDate.Value < ld)
                    {
                        MessageBox.Show("Transaction Date can't be prior to Loan Date.", "Transaction Details", MessageBoxButton.OK);
                        tbLoanDate.Value = DateTime.Now.Date;
                        tbLoanDate.Focus();
                        return;
                    }
                    if (amount == 0)
                    {
                        MessageBox.Show("Transaction Amount required.", "Transaction Details", MessageBoxButton.OK);
                        tbAmount.Focus();
                        return;
                    }
                    if (acType.Text == "")
                    {
                        MessageBox.Show("Transaction Type required.", "Transaction Details", MessageBoxButton.OK);
                        acType.Focus();
                        return;
                    }

                    Transactions t = new Transactions();
                    t.TransDate = tbLoanDate.Value;
                    t.TransType = acType.Text;
                    // The stored amount is parsed again from the same text as a decimal. The
                    // double above serves only the checks.
                    t.TransAmount = decimal.Parse(tbAmount.Text.ToString());
                    if (cbDeduct.IsChecked == true)
                        t.TransAmount = -decimal.Parse(tbAmount.Text.ToString());
                    t.TransRemarks = tbRemarks.Text;
                    t.LoanID = id;

                    // The previous page picks up the new row because the ledger reloads in its
                    // OnNavigatedTo when it is shown again.
                    Database.DoTransactions(t);
                    NavigationService.GoBack();
                    break;
                
                case "cancel":
                    NavigationService.GoBack();
                    break;

                default:
                    break;
            }
        }

        private void OnEnterFocusNext(object sender, KeyEventArgs e)
        {
            TextBox c = sender as TextBox;
            if (e.Key == Key.Enter)
            {
                // Only the date and amount boxes move focus on Enter. Enter in any other box does
                // nothing.
                switch (c.Name.ToString())
                {
                    case "tbLoanDate":
                        tbAmount.Focus();
                        break;
                    case "tbAmount":
                        acType.Focus();
                        break;                    
                }
            }              
        }
    }
}
