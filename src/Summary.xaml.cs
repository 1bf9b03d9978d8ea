/*
 * Totals page. On each visit it counts the loans and, when there is at least one, sums the
 * principals, the positive transaction amounts as interest and the negative ones as repayments. It
 * then shows the balance, which is loans plus interest minus repayments.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Data.Linq;
using System.Windows.Navigation;
using System.ComponentModel;

namespace LoanManager {
	public partial class Summary : PhoneApplicationPage {

		public Summary() {
			InitializeComponent();
		}

		protected override void OnNavigatedTo(NavigationEventArgs e) {
			base.OnNavigatedTo(e);
			using (LoanManager objServices = new LoanManager(App.ConnectionString)) {
				long totAccounts = objServices.LoanDetails.Count<LoanDetails>();
				if (totAccounts > 0) {
					double totLoans = 0;
					double totInterest = 0;
					double totRepayed = 0;
					// Each total has its own try, so a failing sum leaves only that total at 0 and
					// the page still fills in.
					try { totLoans = (double)objServices.LoanDetails.Sum<LoanDetails>(m => m.LoanAmount); } catch (Exception ex) { ex.Data.Clear(); }
					try { totInterest = (double)objServices.Transactions.Where(m => m.TransAmount > 0).Sum(m => m.TransAmount); } catch (Exception ex) { ex.Data.Clear(); }
					// The sum is negated so repayments show as a positive figure: amounts of −300
					// and −200 give 500.
					try { totRepayed = (double)-objServices.Transactions.Where(m => m.TransAmount < 0).Sum(m => m.TransAmount); } catch (Exception ex) { ex.Data.Clear(); }
					this.sumAccounts.Text = string.Format("{0:0}", totAccounts);
					this.sumLoans.Text = string.Format("{0:N}", totLoans);
					this.sumInterest.Text = string.Format("{0:N}", totInterest);
					this.sumRepay.Text = string.Format("{0:N}", totRepayed);
					// For example, loans 1000, interest 50 and repaid 500 give a balance of 550.
					this.sumBalance.Text = string.Format("{0:N}", totLoans + totInterest - totRepayed);
				}
			}
		}

		private void ApplicationBarIconButton_Click(object sender, EventArgs e) {
			this.NavigationService.GoBack();
		}

		/// <summary>
		/// GoBack is called here in place of the default back handling.
		/// </summary>
		protected override void OnBackKeyPress(CancelEventArgs e) {
			base.OnBackKeyPress(e);
			// The default back action is always cancelled here.
			e.Cancel = true;
			this.NavigationService.GoBack();
		}
	}
}
