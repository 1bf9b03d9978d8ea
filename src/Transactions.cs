/*
 * Maps one ledger entry of a loan to a LINQ to SQL table. Its amount is signed, and the other
 * pages treat positive amounts as added interest and negative ones as repayments. The entry holds
 * both a raw LoanID foreign key and an EntityRef to the owning loan. The LoanDetails setter
 * updates the reference, the key and the loan's Transactions set together. Once the reference has
 * been loaded or assigned, the raw key can no longer be set directly.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Windows;

namespace LoanManager
{
	[Table]
	public class Transactions : INotifyPropertyChanging, INotifyPropertyChanged {
		#region Serialization Wrappers
		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void SendPropertyChanging() {
			if (PropertyChanging != null)
				PropertyChanging(this, emptyChangingEventArgs);
		}

		protected virtual void SendPropertyChanged(string propertyName) {
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		#endregion

		private long _TransID;
		
		/// <summary>
		/// Null when the entry belongs to no loan.
		/// </summary>
		private long? _LoanID;
		
		private System.Nullable<System.DateTime> _TransDate;
		
		private System.Nullable<decimal> _TransAmount;
		
		private string _TransRemarks;
		
		private string _TransType;
		
		private EntityRef<LoanDetails> _LoanDetails;
		
		public Transactions()
		{
			// Starts unloaded and unassigned, so HasLoadedOrAssignedValue stays false until a loan
			// is set or loaded.
			this._LoanDetails = default(EntityRef<LoanDetails>);
		}
		
		/// <summary>
		/// Database-generated identity, copied back after insert and 0 before that.
		/// </summary>
		[Column(Storage="_TransID", AutoSync=AutoSync.OnInsert, DbType="BigInt NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public long TransID
		{
			get
			{
				return this._TransID;
			}
			set
			{
				if ((this._TransID != value))
				{
					this.SendPropertyChanging();
					this._TransID = value;
					this.SendPropertyChanged("TransID");
				}
			}
		}
		
		[Column(Storage="_LoanID", DbType="BigInt")]
		public long? LoanID
		{
			get
			{
				return this._LoanID;
			}
			set
			{
				if ((this._LoanID != value))
				{
					// After the reference has a value, changing the key alone would contradict it.
					// That throws, so the LoanDetails property has to be used to move an entry
					// instead.
					if (this._LoanDetails.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._LoanID = value;
					this.SendPropertyChanged("LoanID");
				}
			}
		}
		
		[Column(Storage="_TransDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> TransDate
		{
			get
			{
				return this._TransDate;
			}
			set
			{
				if ((this._TransDate != value))
				{
					this.SendPropertyChanging();
					this._TransDate = value;
					this.SendPropertyChanged("TransDate");
				}
			}
		}
		
		[Column(Storage="_TransAmount", DbType="Money")]
		public System.Nullable<decimal> TransAmount
		{
			get
			{
				return this._TransAmount;
			}
			set
			{
				if ((this._TransAmount != value))
				{
					this.SendPropertyChanging();
					this._TransAmount = value;
					this.SendPropertyChanged("TransAmount");
				}
			}
		}
		
		[Column(Storage="_TransType", DbType="NVarChar(150)")]
		public string TransType
		{
			get
			{
				return this._TransType;
			}
			set
			{
				if ((this._TransType != value))
				{
					this.SendPropertyChanging();
					this._TransType = value;
					this.SendPropertyChanged("TransType");
				}
			}
		}
		
		[Column(Storage="_TransRemarks", DbType="NVarChar(150)")]
		public string TransRemarks
		{
			get
			{
				return this._TransRemarks;
			}
			set
			{
				if ((this._TransRemarks != value))
				{
					this.SendPropertyChanging();
					this._TransRemarks = value;
					this.SendPropertyChanged("TransRemarks");
				}
			}
		}
		
		[Association(Name="LoanTransactions", Storage="_LoanDetails", ThisKey="LoanID", OtherKey="LoanID", IsForeignKey=true)]
		public LoanDetails LoanDetails
		{
			get
			{
				return this._LoanDetails.Entity;
			}
			set
			{
				LoanDetails previousValue = this._LoanDetails.Entity;
				// Also runs when the reference has never been assigned, so a first assignment of
				// null is still recorded.
				if (((previousValue != value) 
							|| (this._LoanDetails.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before Remove. When the detach callback sets
						// this property to null, it then finds nothing to change and does not loop
						// back in.
						this._LoanDetails.Entity = null;
						previousValue.Transactions.Remove(this);
					}
					this._LoanDetails.Entity = value;
					if ((value != null))
					{
						// Add fires the loan's attach callback, which assigns this same loan
						// again. That call finds the value unchanged and returns at once.
						value.Transactions.Add(this);
						// Copies the loan's key as it stands now. For a loan not yet inserted,
						// that key is still 0.
						this._LoanID = value.LoanID;
					}
					else
					{
						// Removing the loan leaves the entry with a null foreign key.
						this._LoanID = default(Nullable<long>);
					}
					this.SendPropertyChanged("LoanDetails");
				}
			}
		}
	}
}
