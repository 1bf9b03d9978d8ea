/*
 * Lists loan accounts and filters them by name as the user types. Each query opens a short-lived
 * LoanManager context and hands a finished list to lstDue. Tapping a row opens its ledger or
 * starts a phone call to the stored number. A row's context menu opens the account form or deletes
 * the account.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LoanManager
{
    public partial class Search : PhoneApplicationPage
    {
        public Search()
        {
            InitializeComponent();
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            NavigationService.GoBack();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Reloading each time the page is shown lists every account again, so edits and
            // deletions made on other pages appear.
            getResult("");
        }

        /// <summary>
        /// Lists the accounts whose name contains text; an empty text lists them all.
        /// </summary>
        private void getResult(string text)
        {
            using (LoanManager lmWorker = new LoanManager(App.ConnectionString))
            {
                // ToList runs the query before the context is disposed, so the list does not
                // depend on it afterwards.
                lstDue.ItemsSource = (from z in lmWorker.LoanDetails where z.LoanName.Contains(text) select z).ToList();
            }
        }

        private void searchTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Every key release queries again, so the list follows each typed or deleted
            // character.
            getResult(searchTextBox.Text);
        }

        private void ShowLedger(object sender, System.Windows.Input.GestureEventArgs e)
        {
            LoanDetails li = lstDue.SelectedItem as LoanDetails;
            if (li != null)
            {
                NavigationService.Navigate(new Uri("/Ledger.xaml?id=" + li.LoanID, UriKind.Relative));
            }
        }

        private void CallNow(object sender, System.Windows.Input.GestureEventArgs e)
        {
            LoanDetails li = lstDue.SelectedItem as LoanDetails;
            if (li == null)
                return;
            PhoneCallTask phoneCallTask = new PhoneCallTask();
            phoneCallTask.DisplayName = li.LoanName;
            phoneCallTask.PhoneNumber = li.LoanPhone;
            phoneCallTask.Show();
        }

        private void itmUpdate_Click(object sender, RoutedEventArgs e)
        {
            var mnuItem = sender as MenuItem;
            // The menu item's parent carries the row's data context, which is the LoanDetails
            // shown in that row.
            var gridInside = VisualTreeHelper.GetParent(mnuItem) as FrameworkElement;
            var currentEntity = gridInside.DataContext as LoanDetails;
            NavigationService.Navigate(new Uri("/NewLoan.xaml?id=" + currentEntity.LoanID, UriKind.Relative));
        }

        private void itmDelete_Click(object sender, RoutedEventArgs e)
        {
            var mnuItem = sender as MenuItem;
            var gridInside = VisualTreeHelper.GetParent(mnuItem) as FrameworkElement;
            var currentEntity = gridInside.DataContext as LoanDetails;
            if (MessageBox.Show("Do you want to Delete this Loan Account?", "Delete Loan Account", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                using (LoanManager lmWorker = new LoanManager(App.ConnectionString))
                {
                    // Rows matching the entity's LoanID are queued for deletion and removed in one
                    // SubmitChanges.
                    IQueryable<LoanDetails> loanQuery = from z in lmWorker.LoanDetails where z.LoanID == currentEntity.LoanID select z;
                    foreach (LoanDetails loan in loanQuery)
                    {
                        if (loan.LoanID == currentEntity.LoanID)
                        {
                            lmWorker.LoanDetails.DeleteOnSubmit(loan);
                        }
                    }
                    lmWorker.SubmitChanges();
                }
                // After a deletion the page goes back to the previous page instead of reloading
                // its own list.
                NavigationService.GoBack();
            }
        }
    }
}
