/*
 * Page for entering a new loan or editing an existing one, chosen by the "id" query value. On
 * navigation, a nonzero id loads the matching stored record into the form and retitles the page.
 * The accept button validates the inputs, builds a LoanDetails from them and inserts or updates it
 * through Database, then returns to the previous page. Pressing Enter steps focus through the
 * fields, and key events recompute an interest preview. The id field links loading and saving.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace LoanManager
{
    public partial class NewLoan : PhoneApplicationPage
    {
        /// <summary>
        /// Zero means a new loan; any other value is the LoanID being edited. It is set on
        /// navigation and read when accept is pressed.
        /// </summary>
        private long id;

        // Constructor
        public NewLoan()
        {
            InitializeComponent();
            // New loans default to today's date, shown as day-month-year.
            this.tbLoanDate.Value = System.DateTime.Now.Date;
            this.tbLoanDate.ValueStringFormat = "{0:dd-MM-yyyy}";
            
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            
            // If the name is already filled, the page is being shown again with data in it, so
            // returning here keeps the user's edits from being replaced by stored values.
            if (this.tbName.Text != "")
            {
                return;
            }
            // The query string must carry "id"; a missing key or non-numeric value throws here.
            this.id = Convert.ToInt32(NavigationContext.QueryString["id"].ToString());
            if (this.id != 0)
            {
                this.formHead.Text = "update loan";
                using (LoanManager Db = new LoanManager(App.ConnectionString))
                {                    
                   
                    // Scans every loan and copies the fields of the one whose LoanID matches. With
                    // no match, the form stays blank but the heading still reads "update loan".
                    foreach (LoanDetails l in Db.LoanDetails)
                    {
                        if (l.LoanID == this.id)
                        {
                            this.tbName.Text = l.LoanName;
                            this.tbAddress.Text = l.LoanAddress;
                            this.tbPhone.Text = l.LoanPhone;
                            this.tbProfession.Text = l.LoanProfession;
                            this.tbLoanDate.Value = l.LoanDate;
                            // "N" adds group separators and two decimals, e.g. 1234.5 becomes
                            // "1,234.50" in an English culture.
                            this.tbAmount.Text = string.Format("{0:N}", l.LoanAmount);
                            this.tbInterest.Text = string.Format("{0:N}", l.LoanInterest);
                            // "##" rounds to a whole number, and a zero period shows as an empty
                            // box.
                            this.tbPeriod.Text = string.Format("{0:##}", l.LoanPeriod);
                            this.tbDetails.Text = l.Details;
                        }
                    }
                }
            }
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            ApplicationBarIconButton btn = sender as ApplicationBarIconButton;
            // Only "accept" saves; any other button leaves without saving.
            switch (btn.Text.ToString())
            {
                case "accept":

                    // An unparseable or blank entry is caught and leaves its value at 0, which the
                    // checks below then report as missing.
                    double d_loanAmount = 0 , d_interest = 0 , d_period = 0;

                    try
                    {
                        d_loanAmount = double.Parse(tbAmount.Text.ToString());
                    }
                    catch(FormatException ex)
                    {
                      ex.Data.Clear();

                    }

                        try
                        {
                             d_interest = double.Parse(tbInterest.Text.ToString());

                        }catch(FormatException ex)
                        {
                            ex.Data.Clear();
                        }

                        try
                        {
                            d_period = double.Parse(tbPeriod.Text.ToString());
                        }
                        catch (FormatException ex)
                        {
                            ex.Data.Clear();
                        }
                    // Checks run in form order. The first failure shows a message, focuses that
                    // field and breaks out of the switch without saving or navigating.
                    if (tbName.Text == "")
                    {
                        MessageBox.Show("Name of the Borrower required.", "Loan Details", MessageBoxButton.OK);
                        tbName.Focus();
                        break;
                    }
                    if (tbPhone.Text == "")
                    {
                        MessageBox.Show("Phone Number of the Borrower required.", "Loan Details", MessageBoxButton.OK);
                        tbPhone.Focus();
                        break;
                    }
                    // A typed 0 is rejected the same way as a blank.
                    if (d_loanAmount == 0)
                    {
                        MessageBox.Show("Loan Amount required.", "Loan Details", MessageBoxButton.OK);
                        tbAmount.Focus();
                        break;
                    }
                    if (d_interest == 0)
                    {
                        MessageBox.Show("Rate of Interest in % per annum is required.", "Loan Details", MessageBoxButton.OK);
                        tbInterest.Focus();
                        break;
                    }
                    if (d_period == 0)
                    {
                        MessageBox.Show("Loan Period in days required.", "Loan Details", MessageBoxButton.OK);
                        tbPeriod.Focus();
                        break;
                    }
                    LoanDetails loan = new LoanDetails();
                    loan.LoanName = tbName.Text;
                    loan.LoanAddress = tbAddress.Text;
                    loan.LoanPhone = tbPhone.Text;
                    loan.LoanProfession = tbProfession.Text;
                    loan.LoanDate = tbLoanDate.Value;
                    // Re-parses the text as decimal for storage; this is reached only after the
                    // double parses above gave nonzero values.
                    loan.LoanAmount = decimal.Parse(tbAmount.Text.ToString());
                    loan.LoanInterest = double.Parse(tbInterest.Text.ToString());
                    loan.LoanPeriod = decimal.Parse(tbPeriod.Text.ToString());
                    loan.Details = tbDetails.Text;
                    // The id decides between inserting a new record and updating the one that was
                    // loaded, whose LoanID is copied onto the new object.
                    if (this.id == 0)
                    {
                        Database.SaveLoan(loan);
                    }
                    else
                    {
                        loan.LoanID = this.id;
                        Database.UpdateLoan(loan);
                    }
                    NavigationService.GoBack();
                    break;
                default:
                        
                        NavigationService.GoBack();
                    break;
            }
            
           }

        /// <summary>
        /// The default back handling is cancelled and replaced by an explicit GoBack.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            e.Cancel = true;
            NavigationService.GoBack();
        }

        /// <summary>
        /// Enter moves focus to the next field in form order, chosen by the sender's control name.
        /// tbDetails has no case, so Enter there does nothing extra.
        /// </summary>
        private void OnEnterFocusNext(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (e.Key == Key.Enter)
            {
                switch (tb.Name.ToString())
                {
                    case "tbName":
                        this.tbAddress.Focus();
                        break;
                    case "tbAddress":
                        this.tbPhone.Focus();
                        break;
                    case "tbPhone":
                        this.tbProfession.Focus();
                        break;
                    case "tbProfession":
                        this.tbLoanDate.Focus();
                        break;
                    case "tbLoanDate":
                        this.tbAmount.Focus();
                        break;
                    case "tbAmount":
                        this.tbInterest.Focus();
                        break;
                    case "tbInterest":
                        this.tbPeriod.Focus();
                        break;
                    case "tbPeriod":
                        this.tbDetails.Focus();
                        break;
                      
                }
            }
            
        }


        /// <summary>
        /// Preview of interest: amount × days × yearly rate / 100 / 360. For example, 1000 at 12%
        /// for 30 days gives 10.00. If any field fails to parse, the previous preview stays
        /// unchanged.
        /// </summary>
        private void CalculateInterest(object sender, KeyEventArgs e)
        {
            try{
                double d_loanAmount = double.Parse(tbAmount.Text.ToString());
                double d_interest = double.Parse(tbInterest.Text.ToString());
                double d_period = double.Parse(tbPeriod.Text.ToString());
                double d_finalInterest = d_loanAmount * d_period * (d_interest / 100) / 12 / 30;
                this.finalInterest.Text = string.Format("{0:N}",d_finalInterest);

            }catch(FormatException ex)
            {
                ex.Data.Clear();

            }
        }

    }
}
