/*
 * Home page. On every visit it opens a new data context, reads all loans, and works out each
 * loan's balance from its principal and its transactions. It lists the loans that are past their
 * period and still owe money, then shows one of two empty-state messages. The app bar buttons
 * navigate by their caption text, and tapping or pressing on a listed item opens its ledger or
 * places a call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

using System.Data.Linq;
using System.ComponentModel;
using System.IO.IsolatedStorage;

using Microsoft.Phone.Tasks;

namespace LoanManager
{
	public partial class MainPage : PhoneApplicationPage {
		// Constructor
		public MainPage() {
			InitializeComponent();
		}

		/// <summary>
		/// On every visit, lists the loans past their period that still have a balance.
		/// </summary>
		protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e) {
			base.OnNavigatedTo(e);
			// Transactions load lazily through this context, so every read of l.Transactions has
			// to happen before the using block disposes it.
			using (LoanManager lmDB = new LoanManager(App.ConnectionString)) {
				List<LoanDetails> loans = lmDB.LoanDetails.ToList();
				List<DueList> due = new List<DueList>();
				foreach (LoanDetails l in loans) {
					// Adds the signed transaction amounts to the principal, counting null amounts
					// as zero. For example, 1000 + 50 − 300 gives a balance of 750.
					double balance = (double)(l.LoanAmount + l.Transactions.Sum(t => t.TransAmount ?? 0));
					// A loan is due once LoanDate plus LoanPeriod days is on or before today, and
					// only while the balance is above zero.
					if (l.LoanDate.Value.AddDays((double)l.LoanPeriod) <= DateTime.Now.Date && balance > 0) {
						// lastTrans is the latest transaction date, or the loan date when the loan
						// has no dated transactions.
						due.Add(new DueList {
							LoanID = l.LoanID, LoanName = l.LoanName, LoanAddress = l.LoanAddress, LoanPhone = l.LoanPhone,
							LoanProfession = l.LoanProfession, LoanDate = l.LoanDate, LoanAmount = l.LoanAmount,
							LoanInterest = l.LoanInterest, LoanPeriod = l.LoanPeriod, LoanPhoto = l.LoanPhoto, Details = l.Details,
							Balance = balance, lastTrans = l.Transactions.Max(t => t.TransDate) ?? l.LoanDate.Value
						});
					}
				}
				this.lstDue.ItemsSource = due;
				// "No account" shows only when there are no loans. "Nothing due" shows only when
				// loans exist but none of them is due.
				this.tbNoAccount.Visibility = loans.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
				this.tbNoDue.Visibility = loans.Count > 0 && due.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		private void ApplicationBarIconButton_Click(object sender, EventArgs e) {
			Microsoft.Phone.Shell.ApplicationBarIconButton objButton = sender as Microsoft.Phone.Shell.ApplicationBarIconButton;
			// Matches on the button caption, so a caption that is not listed here does nothing.
			switch (objButton.Text.ToString()) {
				case "summary":
					this.NavigationService.Navigate(new Uri("/Summary.xaml", UriKind.Relative));
					break;
				case "new loan":
					this.NavigationService.Navigate(new Uri(string.Format("/NewLoan.xaml?id=0"), UriKind.Relative));
					break;
				case "search":
					this.NavigationService.Navigate(new Uri(string.Format("/Search.xaml"), UriKind.Relative));
					break;
			}
		}

		protected override void OnBackKeyPress(CancelEventArgs e) {
			base.OnBackKeyPress(e);
			// When there is page history, the default back action is cancelled and the page
			// navigates back itself. With no history, the default back handling runs.
			if (this.NavigationService.CanGoBack) {
				e.Cancel = true;
				this.NavigationService.GoBack();
			}
		}

		/// <summary>
		/// Nothing happens unless the selected item is a LoanDetails. When it is, the loan's id
		/// goes to the ledger page in the query string.
		/// </summary>
		private void ShowLedger(object sender, System.Windows.Input.GestureEventArgs e) {
			LoanDetails objLoanDetails = this.lstDue.SelectedItem as LoanDetails;
			if (objLoanDetails != null) {
				this.NavigationService.Navigate(new Uri(string.Format("/Ledger.xaml?id=" + objLoanDetails.LoanID), UriKind.Relative));
			}
		}

		/// <summary>
		/// Opens the phone dialer prefilled with the selected loan's name and number, and does
		/// nothing when no LoanDetails is selected.
		/// </summary>
		private void CallNow(object sender, System.Windows.Input.GestureEventArgs e) {
			LoanDetails objLoanDetails = this.lstDue.SelectedItem as LoanDetails;
			if (objLoanDetails == null)
				return;
			PhoneCallTask phoneCallTask = new PhoneCallTask();
			phoneCallTask.DisplayName = objLoanDetails.LoanName;
			phoneCallTask.PhoneNumber = objLoanDetails.LoanPhone;
			phoneCallTask.Show();
		}

	}
}
