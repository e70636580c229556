/*
 * Starts the account connection when the futures grid loads, unless
 * StopActionsToChangAccountSettings is set.
 */
namespace TradeTable
{
    public partial class MainWindow
    {
        public async void BFFuturesDataGridOnLoading(object sender, System.Windows.RoutedEventArgs e)
        {
            if (StopActionsToChangAccountSettings) return;

            await ConnectToAccountBFcommand();
        }
    }
}
