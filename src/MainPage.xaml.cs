using System;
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
		/// Buttons are told apart by their Text, so renaming a button label in the XAML breaks this
		/// switch.
		/// </summary>
		private void ApplicationBarIconButton_Click(object sender, EventArgs e) {
			Microsoft.Phone.Shell.ApplicationBarIconButton objButton = sender as Microsoft.Phone.Shell.ApplicationBarIconButton;
			switch (objButton.Text.ToString()) {
				case "summary":
					this.NavigationService.Navigate(new Uri("/Summary.xaml", UriKind.Relative));
					break;
				case "new loan":
					// id=0 asks NewLoan for a blank loan, since real identity keys are generated
					// by the database.
					this.NavigationService.Navigate(new Uri(string.Format("/NewLoan.xaml?id=0"), UriKind.Relative));
					break;
				case "search":
					this.NavigationService.Navigate(new Uri(string.Format("/Search.xaml"), UriKind.Relative));
					break;
			}
		}

		/// <summary>
		/// Going back here pops the page history; when there is none, the default back behaviour
		/// leaves the app.
		/// </summary>
		protected override void OnBackKeyPress(CancelEventArgs e) {
			base.OnBackKeyPress(e);
			if (this.NavigationService.CanGoBack) {
				this.NavigationService.GoBack();
			}
		}

		private void ShowLedger(object sender, System.Windows.Input.GestureEventArgs e) {
			// Tap reads SelectedItem, so it depends on the tapped row having been selected first.
			LoanDetails objLoanDetails = this.lstDue.SelectedItem as LoanDetails;
			if (objLoanDetails != null) {
				this.NavigationService.Navigate(new Uri(string.Format("/Ledger.xaml?id=" + objLoanDetails.LoanID), UriKind.Relative));
			}
		}

		private void CallNow(object sender, System.Windows.Input.GestureEventArgs e) {
			// The item is not checked for null before use.
			LoanDetails objLoanDetails = this.lstDue.SelectedItem as LoanDetails;
			PhoneCallTask phoneCallTask = new PhoneCallTask();
			phoneCallTask.DisplayName = objLoanDetails.LoanName;
			phoneCallTask.PhoneNumber = objLoanDetails.LoanPhone;
			phoneCallTask.Show();
		}

	}
}
