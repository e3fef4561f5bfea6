using Drarorel.Collections;
using Drarorel.Serialization;
using Drarorel.Utilities;
using System;

namespace Drarorel.Multiplayer.Transactions
{
	/// <summary>
	/// Provides insight for any transaction on user balance (cash and coins).
	/// It is the result of any action that can impose changes on either cash or coins.
	/// e.g. purchasing
	/// </summary>
	/// <remarks>
	///	Property value of produce amount means less in balance (purchase produce),<br />
	///	Property value of produce amount means more in balance (winning tournament).
	/// </remarks>
	[Serializable]
	public class Transaction : Serializable, IComparable, IComparable<Transaction>
	{
		#region Members

		public const string SERIALIZE_DATA = "s_d";

		protected long id;
		protected bool closed;
		protected short actionID;
		protected short productID;
		protected int cashChange;
		protected long cash;
		protected int coinsChange;
		protected long coins;
		protected long value;
		protected string message;
		[Description( "* Included only for request with parameter (data:true)." )]
		protected Unknown data;

		/// <summary>
		/// Determines whether the transaction is already stored in persistence layer.
		/// </summary>
		[NonSerialized]
		protected bool stored;

		#endregion Members

		#region CTRs

		public Transaction()
		{ }

		public Transaction(long transID, bool closed, DateTime createTime, short actionID, short productID, int cashChange, long cash, int coinsChange, long coins, long value, CustomTable data)
		{
			this.id = transID;
			this.closed = closed;
			this.actionID = actionID;
			this.productID = productID;
			this.cashChange = cashChange;
			this.cash = cash;
			this.coinsChange = coinsChange;
			this.coins = coins;
			this.value = value;
			this.data = CustomTable.ToUnknown( data );
		}

		public Transaction(Transaction trans)
		{
			this.id = trans.id;
			this.closed = trans.closed;
			this.actionID = trans.actionID;
			this.productID = trans.productID;
			this.cashChange = trans.cashChange;
			this.cash = trans.cash;
			this.coinsChange = trans.coinsChange;
			this.coins = trans.coins;
			this.value = trans.value;
			this.data = trans.data;
		}

		#endregion CTRs

		#region Property Methods

		public long ID
		{
			get { return this.id; }
			set { this.id = value; }
		}

		public bool Closed
		{
			get { return this.closed; }
			set { closed = value; }
		}

		/// <summary>
		/// The ID doubles as a timestamp: milliseconds since DateTimeUtil.MileniumTime. For
		/// example, an ID of 86,400,000 is one day after that base.
		/// </summary>
		public DateTime CreateTime
		{ get { return DateTimeUtil.MileniumTime.AddMilliseconds( this.id ); } }

		public short ActionID
		{ get { return this.actionID; } }

		public short ProductID
		{ get { return this.productID; } }

		/// <summary>
		/// Gets the cash amount change.
		/// </summary>
		public int CashChange
		{
			get { return this.cashChange; }
			set { this.cashChange = value; }
		}

		/// <summary>
		/// Gets the cash amount on user balance.
		/// </summary>
		public long Cash
		{
			get { return this.cash; }
			set { this.cash = value; }
		}

		/// <summary>
		/// Gets the coins amount change.
		/// </summary>
		public int CoinsChange
		{
			get { return this.coinsChange; }
			set { this.coinsChange = value; }
		}

		/// <summary>
		/// Gets the coins amount on user balance.
		/// </summary>
		public long Coins
		{
			get { return this.coins; }
			set { this.coins = value; }
		}

		/// <summary>
		/// Gets the used / wined amount for / from product.
		/// </summary>
		public long Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		/// <summary>
		/// Gets the message about performed changes.
		/// </summary>
		public string Message
		{ get { return this.message; } }

		public Unknown Data
		{
			get { return this.data; }
			set { this.data = value; }
		}

		/// <summary>
		///	Determines whether the transaction is already stored in persistence layer.
		/// </summary>
		public bool Stored
		{
			get { return this.stored; }
			set { this.stored = value; }
		}

		#endregion Property Methods

		#region IComparable Members

		/// <param name="other">
		///	An @object to compare with this instance.
		/// </param>
		/// <returns>
		/// A value that indicates the relative order of the objects being compared.
		/// Less than zero if this instance is less than @other,
		///	zero if this instance is equel to @other,
		///	greater than zero if this instance is greater than @other.
		/// </returns>
		public int CompareTo(object other)
		{ return this.CompareTo( other as Transaction ); }

		/// <param name="other">
		///	An @object to compare with this instance.
		/// </param>
		/// <returns>
		/// A value that indicates the relative order of the objects being compared.
		/// Less than zero if this instance is less than @other,
		///	zero if this instance is equel to @other,
		///	greater than zero if this instance is greater than @other.
		/// </returns>
		public int CompareTo(Transaction other)
		{
			// A null other sorts after this instance. A non-Transaction passed to
			// CompareTo(object) also lands here.
			if ( other == null )
				return -1;
			return this.id.CompareTo( other.id );
		}

		#endregion IComparable Members

		#region Serializable Members

		public override void Serialize(Builder builder)
		{
			// Optional "creator" parameter builds the message text when none is stored. The
			// language defaults to "en".
			var creator = builder.Param_GetValue<Func<Transaction, string, string>>( "creator", null );
			builder.Write( "id", this.id );
			builder.Write( "closed", this.closed );
			builder.Write( "actionID", this.actionID );
			builder.Write( "productID", this.productID );
			builder.Write( "cashChange", this.cashChange );
			builder.Write( "cash", this.cash );
			builder.Write( "coinsChange", this.coinsChange );
			builder.Write( "coins", this.coins );
			// The value field goes on the wire under the name "winnings". Deserialize reads the
			// same name.
			builder.Write( "winnings", this.value );
			builder.Write( "message", this.message ?? ( creator == null ? null : creator( this, builder.Param_GetValue<string>( "language", null ) ?? "en" ) ) );
			// The data is sent only when the "data" parameter is true. Otherwise Unknown.Empty is
			// written in its place.
			builder.Write( "data", builder.Param_GetValue<bool>( "data", false ) ? this.data : Unknown.Empty );
		}

		public override void Deserialize(Parser parser)
		{
			this.id = parser.ReadInt64( "id" );
			this.closed = parser.ReadBoolean( "closed" );
			this.actionID = parser.ReadInt16( "actionID" );
			this.productID = parser.ReadInt16( "productID" );
			this.cashChange = parser.ReadInt32( "cashChange" );
			this.cash = parser.ReadInt64( "cash" );
			this.coinsChange = parser.ReadInt32( "coinsChange" );
			this.coins = parser.ReadInt64( "coins" );
			this.value = parser.ReadInt64( "winnings" );
			this.message = parser.ReadString( "message", false );
			this.data = parser.ReadUnknown( "data" );
		}

		#endregion Serializable Members
	}
}
