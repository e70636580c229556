namespace TradeTable.Binance;
/// <summary>
/// One entry of the balance reply. The program reads none of its fields, so none are mapped.
/// </summary>
public class BalanceInfoBFV2
{
}
