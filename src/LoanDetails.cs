/*
 * Maps one loan record to a LINQ to SQL table, with each column held in a private field behind a
 * property. Every setter compares the new value with the stored one and, only when they differ,
 * raises PropertyChanging before the write and PropertyChanged after it, so the change tracker
 * sees the old state first. The loan owns a set of Transactions joined on LoanID. The set's attach
 * and detach callbacks set or clear each child's back-reference, which keeps the child's LoanID in
 * step with the loan it sits in.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace LoanManager
{
	/// <summary>
	/// With no Name given, the attribute maps this class to a table of the same name as the class.
	/// </summary>
	[Table]
	public class LoanDetails : INotifyPropertyChanging, INotifyPropertyChanged {
		#region Serialization Wrappers
		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Sends the shared empty-named event arguments, so listeners learn that the object is
		/// about to change but not which property.
		/// </summary>
		protected virtual void SendPropertyChanging() {
			if (PropertyChanging != null)
				PropertyChanging(this, emptyChangingEventArgs);
		}

		protected virtual void SendPropertyChanged(string propertyName) {
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// One static instance serves every changing notification on every loan, since it carries
		/// no per-property data.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		#endregion

		private long _LoanID;
		
		private string _LoanName;
		
		private string _LoanAddress;
		
		private string _LoanPhone;
		
		private string _LoanProfession;
		
		private System.Nullable<System.DateTime> _LoanDate;
		
		private System.Nullable<decimal> _LoanAmount;
		
		private System.Nullable<double> _LoanInterest;
		
		private System.Nullable<decimal> _LoanPeriod;
		
		private string _Details;

		private string _LoanPhoto;

		private EntitySet<Transactions> _Transactions;
		
		public LoanDetails()
		{
			this._Transactions = new EntitySet<Transactions>(new Action<Transactions>(this.attach_Transactions), new Action<Transactions>(this.detach_Transactions));
		}
		
		/// <summary>
		/// The database generates the identity value. AutoSync.OnInsert copies it back into this
		/// property after the row is inserted, so a loan that has not been submitted still reads 0.
		/// </summary>
		[Column(Storage="_LoanID", AutoSync=AutoSync.OnInsert, DbType="BigInt NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public long LoanID
		{
			get
			{
				return this._LoanID;
			}
			set
			{
				// Assigning the value already held raises no events, so the entity is not marked
				// as changed.
				if ((this._LoanID != value))
				{
					this.SendPropertyChanging();
					this._LoanID = value;
					this.SendPropertyChanged("LoanID");
				}
			}
		}
		
		[Column(Storage="_LoanName", DbType="NVarChar(150)")]
		public string LoanName
		{
			get
			{
				return this._LoanName;
			}
			set
			{
				if ((this._LoanName != value))
				{
					this.SendPropertyChanging();
					this._LoanName = value;
					this.SendPropertyChanged("LoanName");
				}
			}
		}
		
		[Column(Storage="_LoanAddress", DbType="NVarChar(400)")]
		public string LoanAddress
		{
			get
			{
				return this._LoanAddress;
			}
			set
			{
				if ((this._LoanAddress != value))
				{
					this.SendPropertyChanging();
					this._LoanAddress = value;
					this.SendPropertyChanged("LoanAddress");
				}
			}
		}
		
		[Column(Storage="_LoanPhone", DbType="NVarChar(15)")]
		public string LoanPhone
		{
			get
			{
				return this._LoanPhone;
			}
			set
			{
				if ((this._LoanPhone != value))
				{
					this.SendPropertyChanging();
					this._LoanPhone = value;
					this.SendPropertyChanged("LoanPhone");
				}
			}
		}
		
		[Column(Storage="_LoanProfession", DbType="NVarChar(50)")]
		public string LoanProfession
		{
			get
			{
				return this._LoanProfession;
			}
			set
			{
				if ((this._LoanProfession != value))
				{
					this.SendPropertyChanging();
					this._LoanProfession = value;
					this.SendPropertyChanged("LoanProfession");
				}
			}
		}
		
		/// <summary>
		/// Nullable in the mapping, yet the home page reads LoanDate.Value when it works out
		/// whether a loan is due.
		/// </summary>
		[Column(Storage="_LoanDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> LoanDate
		{
			get
			{
				return this._LoanDate;
			}
			set
			{
				if ((this._LoanDate != value))
				{
					this.SendPropertyChanging();
					this._LoanDate = value;
					this.SendPropertyChanged("LoanDate");
				}
			}
		}
		
		/// <summary>
		/// Stored as Money. This is the starting principal, to which the signed transaction amounts
		/// are added to get the balance.
		/// </summary>
		[Column(Storage="_LoanAmount", DbType="Money")]
		public System.Nullable<decimal> LoanAmount
		{
			get
			{
				return this._LoanAmount;
			}
			set
			{
				if ((this._LoanAmount != value))
				{
					this.SendPropertyChanging();
					this._LoanAmount = value;
					this.SendPropertyChanged("LoanAmount");
				}
			}
		}
		
		[Column(Storage="_LoanInterest", DbType="Float")]
		public System.Nullable<double> LoanInterest
		{
			get
			{
				return this._LoanInterest;
			}
			set
			{
				if ((this._LoanInterest != value))
				{
					this.SendPropertyChanging();
					this._LoanInterest = value;
					this.SendPropertyChanged("LoanInterest");
				}
			}
		}
		
		/// <summary>
		/// Decimal(18,0) holds whole numbers only. The home page adds it as days to LoanDate, so a
		/// loan dated 1 March with period 30 falls due on 31 March.
		/// </summary>
		[Column(Storage="_LoanPeriod", DbType="Decimal(18,0)")]
		public System.Nullable<decimal> LoanPeriod
		{
			get
			{
				return this._LoanPeriod;
			}
			set
			{
				if ((this._LoanPeriod != value))
				{
					this.SendPropertyChanging();
					this._LoanPeriod = value;
					this.SendPropertyChanged("LoanPeriod");
				}
			}
		}
		
		[Column(Storage="_LoanPhoto", DbType="NVarChar(250)")]
		public string LoanPhoto
		{
			get
			{
				return this._LoanPhoto;
			}
			set
			{
				if ((this._LoanPhoto != value))
				{
					this.SendPropertyChanging();
					this._LoanPhoto = value;
					this.SendPropertyChanged("LoanPhoto");
				}
			}
		}

		[Column(Storage = "_Details", DbType = "NVarChar(400)")]
		public string Details
		{
			get
			{
				return this._Details;
			}
			set
			{
				if ((this._Details != value))
				{
					this.SendPropertyChanging();
					this._Details = value;
					this.SendPropertyChanged("Details");
				}
			}
		}
		
		/// <summary>
		/// Shares the association name LoanTransactions with Transactions.LoanDetails, so the two
		/// ends form one relationship. CASCADE is the delete rule written into a schema generated
		/// from this mapping.
		/// </summary>
		[Association(Name="LoanTransactions", Storage="_Transactions", ThisKey="LoanID", OtherKey="LoanID", DeleteRule="CASCADE")]
		public EntitySet<Transactions> Transactions
		{
			get
			{
				return this._Transactions;
			}
			set
			{
				// Assign replaces the contents of the existing set and keeps the same instance, so
				// the attach and detach callbacks stay wired.
				this._Transactions.Assign(value);
			}
		}

		/// <summary>
		/// Runs when a transaction is added to this set. Pointing its back-reference here also
		/// copies this loan's LoanID into the transaction.
		/// </summary>
		private void attach_Transactions(Transactions entity)
		{
			this.SendPropertyChanging();
			entity.LoanDetails = this;
		}
		
		/// <summary>
		/// Runs when a transaction leaves this set. Clearing the back-reference also sets the
		/// transaction's LoanID to null.
		/// </summary>
		private void detach_Transactions(Transactions entity)
		{
			this.SendPropertyChanging();
			entity.LoanDetails = null;
		}
	}
}
