/*
 * Four purchase origins; an unset value reads as CoinsShop, not None, because None is declared
 * last.
 */
namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform
{
public enum TransactionOrigin
{
	CoinsShop,
	CashShop,
	ProductShop,
	None
}
}
