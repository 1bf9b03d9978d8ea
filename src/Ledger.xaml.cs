/*
 * Shows the ledger of one loan named by the id in the query string: the borrower's details, the
 * loan's opening entry, its transactions and a running total. RefreshTransaction loads all of this
 * each time the page is shown and after each change. It also sets roi and ltd, which the apply int
 * button uses to compute interest since the last entry. Buttons open the account form and the
 * add-transaction page. Tapping a row either deletes it or shows its remarks.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace LoanManager
{
    public partial class Ledger : PhoneApplicationPage
    {
        decimal roi;
        /// <summary>
        /// roi is the loan's yearly rate in percent. ltd is the date from which interest is
        /// counted: the loan date, replaced by the newest transaction date when there is one.
        /// </summary>
        DateTime ltd;

        public Ledger()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            RefreshTransaction();
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            var ibButton = sender as ApplicationBarIconButton;
            long id = Convert.ToInt32(NavigationContext.QueryString["id"].ToString());
            switch(ibButton.Text.ToString())
            {
                case "back":
                    NavigationService.GoBack();
                    break;

                case "account":
                    NavigationService.Navigate(new Uri("/NewLoan.xaml?id=" + id, UriKind.Relative));
                    break;

                case "new record":
                    NavigationService.Navigate(new Uri("/AddTransaction.xaml?id=" + id, UriKind.Relative));
                    break;

                case "apply int":                    
                    // tbTotal was written with the invariant culture, and parsing with the same
                    // culture accepts its thousands separators.
                    double total = double.Parse(tbTotal.Text.ToString(), CultureInfo.InvariantCulture);
                    TimeSpan t = DateTime.Now.Date - ltd;
                    int d = t.Days;
                    // For example, 10000 at 12% for 30 days gives 10000 × 30 × 0.12 / 12 / 30 =
                    // 100. Dividing by 12 and then by 30 counts a year as 360 days.
                    double interest = total * d * (double)(roi/100) / 12 / 30;
                    // When no day has passed since ltd, d is 0 and so is interest, which leads to
                    // the else branch.
                    if (interest > 0)
                    {
                        if (MessageBox.Show("Interest till date will be " + interest.ToString("##,##0.00") + ". Do you want to apply it?", "Apply Interest", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            Transactions trans = new Transactions();
                            trans.LoanID = id;
                            trans.TransDate = DateTime.Now.Date;
                            trans.TransAmount = (decimal?)interest;
                            trans.TransType = "Interest Applied";
                            trans.TransRemarks = "Interest applied on " + total.ToString("##,##0.00") + " @ " + roi.ToString() +"% p.a. for " + d.ToString() + " days.";
                            Database.DoTransactions(trans);
                            // The interest row is dated today, so the refresh moves ltd to today
                            // and the same days are not charged again.
                            RefreshTransaction();
                        }
                    }
                    else
                        MessageBox.Show("No interest available to apply.", "Apply Interest", MessageBoxButton.OK);
                    break;

                default:
                    break;
            }
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            e.Cancel = true;
            NavigationService.GoBack();
        }

        private void Rectangle_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Acts on the list's selected item. With no selection, the tap does nothing.
            Transactions s = lstTrans.SelectedItem as Transactions;
            if (s != null)
            {
                if (MessageBox.Show("Do you want to delete '" + s.TransType + "' for an amount of '" + string.Format("{0:N}", s.TransAmount) + "'?", "Delete Transaction", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    Database.DeleteTransaction(s);
                    RefreshTransaction();
                }
            }
        }

        private void RefreshTransaction()
        {
            long id = Convert.ToInt32(NavigationContext.QueryString["id"].ToString());
            using (LoanManager loanDataContext = new LoanManager(App.ConnectionString))
            {
                double LoanAmount = 0;
                IQueryable<LoanDetails> LData = from x in loanDataContext.LoanDetails where x.LoanID == id select x;
                foreach (var loan in LData)
                {
                    // Only the first matching loan fills the header and sets roi and ltd.
                    if (loan.LoanID == id)
                    {
                        tbName.Text = loan.LoanName;
                        tbAddress.Text = loan.LoanAddress;
                        tbPhone.Text = loan.LoanPhone;
                        LoanAmount = (double)loan.LoanAmount.Value;
                        roi = (decimal)loan.LoanInterest.Value;
                        firstDate.Text = string.Format("{0:MMM dd}", loan.LoanDate);
                        firstAmount.Text = string.Format("{0:N}", loan.LoanAmount);
                        ltd = loan.LoanDate.Value;
                        break;
                    }
                }

                IQueryable<Transactions> lTrans = from t in loanDataContext.Transactions where t.LoanID == id select t;
                Transactions lt = (from r in loanDataContext.Transactions where r.LoanID == id orderby r.TransDate descending select r).FirstOrDefault();
                if (lt != null)
                    ltd = lt.TransDate.Value;
                // ToList runs the query while the context is still open, since the list is shown
                // after the context is disposed.
                lstTrans.ItemsSource = lTrans.ToList();
                double total = 0;
                try
                {
                    // For example, a loan of 10000 with entries of 500 and -200 gives 10300. With
                    // no transactions the sum is null and cannot be parsed, so the catch uses the
                    // loan amount alone.
                    total = LoanAmount + double.Parse(lTrans.Sum(x => x.TransAmount).ToString());
                }
                catch (FormatException fe)
                {
                    total = LoanAmount;
                    fe.Data.Clear();
                }
                tbTotal.Text = total.ToString("0,0.00", CultureInfo.InvariantCulture);
            }
        }

        private void TextBlock_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Transactions s = lstTrans.SelectedItem as Transactions;
            if (s != null)
            {
                MessageBox.Show(s.TransRemarks, "Transaction Details", MessageBoxButton.OK);
            }
        }        
    }
}
