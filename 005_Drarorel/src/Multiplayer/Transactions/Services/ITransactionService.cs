/*
 * Transaction service returning one page of transactions of type T for a language and page size.
 */
namespace Drarorel.Multiplayer.Transactions.Services {
	using Drarorel.Collections;
	using Drarorel.Results;
	using Drarorel.Runtime.Services;
	
	public interface ITransactionService : IService	{
		PagedCollection<T> GetTransactions<T>(string language, int page, int pageSize, CustomTable props) where T : Transaction, new();
	}
}
